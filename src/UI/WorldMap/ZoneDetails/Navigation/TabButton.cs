/*
 * A tab in the zone details navigation: a click raises Clicked with the tab itself, and both
 * SetSelected and SetInteractable funnel into one routine that sets the icon tint and whether the
 * button accepts clicks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WorldMap.ZoneDetails.Navigation
{
    public class TabButton : MonoBehaviour
    {
        private static readonly Color UNSELECTED_COLOR = new Color(0.6f, 0.6f, 0.6f, 0.6f);

        public event System.Action<TabButton> Clicked;

        public ZoneDetailPages ZoneDetailPage;

        [SerializeField]
        private Image iconImage;
        [SerializeField]
        private TextMeshProUGUI tabNameText;
        [SerializeField]
        private Image selectedBGImage;
        [SerializeField]
        private Image unselectedBGImage;

        private Button button;
        private bool selected;
        private bool interactable = true;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(() => {
                if (Clicked != null)
                {
                    Clicked(this);
                }
            });
        }

        /// <summary>
        /// Removes the button listener and all Clicked subscribers when the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            button.onClick.RemoveAllListeners();
            Clicked = null;
        }

        public void SetSelected(bool selected)
        {
            this.selected = selected;
            selectedBGImage.gameObject.SetActive(selected);
            unselectedBGImage.gameObject.SetActive(!selected);
            updateViewElements();
        }

        public void SetInteractable(bool interactable)
        {
            this.interactable = interactable;
            updateViewElements();
        }

        private void updateViewElements()
        {
            // The icon is white only when the tab is both selected and interactable, otherwise
            // grey. The button accepts clicks only when the tab is unselected and interactable, so
            // the active tab can't be clicked again.
            iconImage.color = selected && interactable ? Color.white : UNSELECTED_COLOR;

            button.interactable = !selected && interactable;
        }
    }
}
