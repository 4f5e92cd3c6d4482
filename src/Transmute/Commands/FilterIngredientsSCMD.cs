/*
 * Applies the transmute ingredient filters by toggling each list view's GameObject, and can
 * reorder both the list and the hierarchy by stack count. A view stays visible only if it passes
 * the duplicates filter, the item type, the rarity filter for non-Guildian types and the text
 * search.
 */
using Inventory;
using Inventory.BuffCards;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Transmute.Commands
{
    public static class FilterIngredientsSCMD
    {
        public static void Execute(TransmuteIngredientFilters transmuteFilters, List<IngredientListElemView> ingredientListElemViews)
        {
            for (int i = 0; i < ingredientListElemViews.Count; i++)
            {
                IngredientListElemView ingredientListElemView = ingredientListElemViews[i];
                bool displayItem = false;

                // Duplicates means StackedCount above 1, so a single copy is hidden when
                // OnlyShowDupes is on.
                if (!transmuteFilters.OnlyShowDupes || ingredientListElemView.ItemModel.StackedCount > 1)
                {
                    if (ingredientListElemView.ItemModel.ItemType == transmuteFilters.ItemType)
                    {
                        // Guildian items skip the rarity check; for other types a filter rarity of
                        // None accepts every rarity.
                        if (transmuteFilters.ItemType == ItemType.Guildian)
                        {
                            displayItem = itemContainsText(ingredientListElemView.ItemModel, transmuteFilters.ContentsText);
                        }
                        else
                        {
                            bool rarityTypeMatch = transmuteFilters.RarityType == Rarity.RarityType.None || ingredientListElemView.ItemModel.RarityType == transmuteFilters.RarityType;
                            if (rarityTypeMatch)
                            {
                                displayItem = itemContainsText(ingredientListElemView.ItemModel, transmuteFilters.ContentsText);
                            }
                        }
                    }
                }
                ingredientListElemView.gameObject.SetActive(displayItem);
            }

            if (transmuteFilters.HighestDupeCountFirst)
            {
                // Sorts the caller's list in place by stack count, highest first and hidden views
                // included, then sets sibling indexes to match. Example: counts 1, 4, 2 become 4,
                // 2, 1 in the layout.
                ingredientListElemViews.Sort(delegate(IngredientListElemView x, IngredientListElemView y) {return y.ItemModel.StackedCount.CompareTo(x.ItemModel.StackedCount);});
                for (int i = ingredientListElemViews.Count - 1; i >= 0; i--)
                {
                    ingredientListElemViews[i].transform.SetSiblingIndex(i);
                }
            }
        }

        private static bool itemContainsText(ItemModel itemModel, string text)
        {
            // Null or empty search text matches every item; otherwise it is a case-insensitive
            // substring match on the name or the description.
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            return itemModel.Name.ToLower().Contains(text.ToLower()) || itemModel.Description.ToLower().Contains(text.ToLower());
        }
    }
}
