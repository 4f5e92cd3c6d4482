/*
 * Gives the controller access to the tab bar and the sub-category list, and lets it set the
 * category title text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardCollection.CategorySelection
{
    public class CategorySelectionView : MonoBehaviour
    {
        public CategoryListView CategoryListView;
        [SerializeField] private TextMeshProUGUI categoryTitleText = null;
        public SubCategoryListView SubCategoryListView;

        public void SetTitleText(string titleText)
        {
            categoryTitleText.text = titleText;
        }
    }
}
