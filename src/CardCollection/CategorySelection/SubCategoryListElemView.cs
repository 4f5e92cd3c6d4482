/*
 * A clickable list entry that shows a sub-category name and its index. It keeps the colors passed
 * to SetData so that SetSelected can switch between those full colors and a darkened copy of them.
 * A click goes out through the Clicked delegate with the entry itself as the argument, so one
 * listener can serve many entries. A selected entry stops taking clicks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using TMPro;

namespace CardCollection.CategorySelection
{
    public class SubCategoryListElemView : MonoBehaviour
    {
        /// <summary>
        /// Each RGB channel of an unselected entry is multiplied by this; for example a background
        /// of (1, 0.5, 0.2) becomes (0.85, 0.425, 0.17).
        /// </summary>
        private const float UNSELECTED_COLOR_RATIO = 0.85f;

        public Action<SubCategoryListElemView> Clicked;

        [HideInInspector]
        public string ID;

        [SerializeField]
        private TextMeshProUGUI subCategoryNameText;
        [SerializeField]
        private TextMeshProUGUI indexText;
        [SerializeField]
        private Image bgImage;

        /// <summary>
        /// Full colors from the last SetData call, kept so SetSelected can restore them or derive
        /// the darkened ones.
        /// </summary>
        private Color bgColor;
        private Color nameTextColor;

        private Button button;

        private void Awake()
        {
            // A Button must sit on the same GameObject; the handler passes this entry so a shared
            // listener can tell which entry fired.
            button = GetComponent<Button>();

            button.onClick.AddListener(() =>
            {
                if (Clicked != null)
                {
                    Clicked.Invoke(this);
                }
            });
        }

        private void OnDestroy()
        {
            // Clearing both the button listeners and the delegate drops every subscriber reference
            // when the entry is destroyed.
            button.onClick.RemoveAllListeners();

            Clicked = null;
        }

        public void SetData(string id, string subCategoryName, int index, Color bgColor, Color nameTextColor)
        {
            ID = id;
            subCategoryNameText.text = subCategoryName;
            subCategoryNameText.color = nameTextColor;
            indexText.text = index.ToString();
            bgImage.color = bgColor;

            this.bgColor = bgColor;
            this.nameTextColor = nameTextColor;
        }

        public void SetSelected(bool selected)
        {
            if (selected)
            {
                subCategoryNameText.color = nameTextColor;
                bgImage.color = bgColor;
            }
            else
            {
                // create dark variation of selected color
                Color darkNameTextColor = new Color(
                    (nameTextColor.r * UNSELECTED_COLOR_RATIO),
                    (nameTextColor.g * UNSELECTED_COLOR_RATIO),
                    (nameTextColor.b * UNSELECTED_COLOR_RATIO));

                // The three-argument Color constructor sets alpha to 1, so both darkened colors
                // are opaque whatever alpha was stored.
                Color darkBGColor = new Color(
                    (bgColor.r * UNSELECTED_COLOR_RATIO),
                    (bgColor.g * UNSELECTED_COLOR_RATIO),
                    (bgColor.b * UNSELECTED_COLOR_RATIO));

                subCategoryNameText.color = darkNameTextColor;
                bgImage.color = darkBGColor;
            }

            // Only unselected entries are clickable, so clicking the current selection again does
            // nothing.
            button.interactable = !selected;
        }
    }
}
