/*
 * Runs one clickable category tab: a button click is passed on through Clicked with the tab itself
 * as the argument. The tab swaps between its active and inactive images.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CardCollection.CategorySelection
{
    public class CategoryListElemView : MonoBehaviour
    {
        public Action<CategoryListElemView> Clicked;
        public Image ActiveImage;
        public Image InactiveImage;
        [HideInInspector] public CardCategoryType CardCategoryType;

        private Button button;

        private void Awake()
        {
            // The GameObject must carry a Button; Awake and OnDestroy both rely on it.
            button = GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                if (Clicked != null)
                {
                    Clicked(this);
                }
            });
            // Dims the inactive image to 75% grey.
            InactiveImage.color = new Color(0.75f, 0.75f, 0.75f);
        }

        private void OnDestroy()
        {
            Clicked = null;
            button.onClick.RemoveAllListeners();
        }

        public void SetImageStateActive(bool active)
        {
            ActiveImage.gameObject.SetActive(active);
            InactiveImage.gameObject.SetActive(!active);
            // The selected tab is made non-interactable, so clicking the current category again
            // fires nothing.
            button.interactable = !active;
        }
    }
}
