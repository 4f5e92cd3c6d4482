/*
 * Builds the category tab bar from a hidden template and tracks which tab is selected. On Awake it
 * clones one tab per category that has a sprite pair and marks Guildians as selected. A click on a
 * tab highlights it and raises CategoryChanged with its category. SetSelectedCategory changes only
 * the highlight and raises no event. OnDestroy destroys every cloned tab.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardCollection.CategorySelection
{
    public class CategoryListView : MonoBehaviour
    {
        [SerializeField] private CardCategoryTypeSpritePair[] CardCategoryToSprites = null;
        [SerializeField] private CategoryListElemView categoryListElemViewRef = null;
        private List<CategoryListElemView> categoryListeElemViews = new List<CategoryListElemView>();
        public event Action<CardCategoryType> CategoryChanged;

        private void Awake()
        {
            // The template is hidden, and each clone is switched on by itself.
            categoryListElemViewRef.gameObject.SetActive(false);
            createAllCategoryListElems();
            SetSelectedCategory(CardCategoryType.Guildians);
        }

        private void OnDestroy()
        {
            for (int i = 0; i < categoryListeElemViews.Count; i++)
            {
                Destroy(categoryListeElemViews[i].gameObject);
            }
            categoryListeElemViews.Clear();
        }

        private void createAllCategoryListElems()
        {
            // Tabs are made in enum order and parented next to the template, so the bar follows
            // the enum's order. A category with no sprite pair gets no tab. A category listed
            // twice gets two tabs.
            foreach (CardCategoryType cardType in Enum.GetValues(typeof(CardCategoryType)))
            {
                for (int s = 0; s < CardCategoryToSprites.Length; s++)
                {
                    if (CardCategoryToSprites[s].CardCategoryType == cardType)
                    {
                        var categoryListElemInstance = Instantiate(categoryListElemViewRef);
                        categoryListElemInstance.gameObject.SetActive(true);
                        categoryListElemInstance.transform.SetParent(categoryListElemViewRef.transform.parent, false);
                        categoryListElemInstance.CardCategoryType = cardType;
                        categoryListElemInstance.ActiveImage.overrideSprite = CardCategoryToSprites[s].ActiveSprite;
                        categoryListElemInstance.InactiveImage.overrideSprite = CardCategoryToSprites[s].InactiveSprite;
                        // Assigned with "=", so the tab's only listener is this view.
                        categoryListElemInstance.Clicked = onCategoryClicked;
                        categoryListeElemViews.Add(categoryListElemInstance);
                    }
                }

            }
        }

        public void SetSelectedCategory(CardCategoryType cardCategoryType)
        {
            for (int v = 0; v < this.categoryListeElemViews.Count; v++)
            {
                // Matches by category, so every tab of that category lights up. No event is
                // raised, so this cannot loop back into CategoryChanged.
                this.categoryListeElemViews[v].SetImageStateActive(this.categoryListeElemViews[v].CardCategoryType == cardCategoryType);
            }
        }

        private void onCategoryClicked(CategoryListElemView categoryListElemView)
        {
            for (int v = 0; v < this.categoryListeElemViews.Count; v++)
            {
                // Matches by reference, so only the clicked tab lights up, even if another tab has
                // the same category.
                this.categoryListeElemViews[v].SetImageStateActive(this.categoryListeElemViews[v] == categoryListElemView);
            }
            if (CategoryChanged != null)
            {
                CategoryChanged(categoryListElemView.CardCategoryType);
            }
        }
    }
}
