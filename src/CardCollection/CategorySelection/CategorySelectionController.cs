/*
 * Fills and drives the card-collection category screen. Building the view reads the player's
 * guildian and zone-key items from the inventory, and sub-category rows are added for each
 * category. It subscribes to the view's category and sub-category events. A category change shows
 * that category's rows, sets a localized title and selects the remembered row for that category. A
 * sub-category change stores that row as the remembered row and forwards the item ID through
 * SubCategoryItemIDSelected. Sounds stay off until SetDefaultCategory is called. Destroy undoes
 * the subscriptions.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using Inventory;
using Inventory.Guildians;
using Inventory.ZoneKeys;
using Localization;
using Player;
using Rarity;
using Sounds;
using UnityEngine;
using World;
using World.Zones;

namespace CardCollection.CategorySelection
{
    /// <summary>
    /// Links a zone key item to its zone so the quest rows can be ordered by zone.
    /// </summary>
    internal class ZoneKeyModelPair
    {
        public ZoneKeyItemModel ZoneKeyItemModel;
        public ZoneModel ZoneModel;
        public ZoneKeyModelPair(ZoneKeyItemModel zkim, ZoneModel zm)
        {
            ZoneKeyItemModel = zkim;
            ZoneModel = zm;
        }
    }

    public class CategorySelectionController
    {
        /// <summary>
        /// Prefix for title tokens; for example, Guildians produces the token "global.guildians".
        /// </summary>
        public const string TOKEN_GLOBAL_PREFIX = "global.";
        public event Action<string> SubCategoryItemIDSelected;

        private CategorySelectionView categorySelectionView;
        private InventoryModel playerInventoryModel;
        private WorldModel worldModel;
        private LocalizationController localizationController;
        private List<SubCategoryListElemView> guildiansSubCategoryElems = new List<SubCategoryListElemView>();
        private List<SubCategoryListElemView> questsSubCategoryElems = new List<SubCategoryListElemView>();
        private SubCategoryListElemView defaultGuildianSubCategory;
        private SubCategoryListElemView defaultQuestSubCategory;
        /// <summary>
        /// Kept false during the constructor's first category change, so the screen's setup is
        /// silent.
        /// </summary>
        private bool playSounds = false;
        private CardCategoryType currentCardCategoryType;

        public CategorySelectionController(CategorySelectionView categorySelectionView)
        {
            this.categorySelectionView = categorySelectionView;
            categorySelectionView.CategoryListView.CategoryChanged += onCategoryChanged;
            categorySelectionView.SubCategoryListView.SubCategoryChanged += onSubCategoryChanged;
            // These dependencies come from the app container and must be registered before the
            // controller is built.
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
            localizationController = AppContext.Container.GetRegisteredInstance<LocalizationController>();
            buildGuildiansSubCategory();
            buildQuestsSubCategory();
            // Runs the category handler directly, so the Guildians rows are shown and titled
            // without a click; no sound plays because playSounds is still false.
            this.onCategoryChanged(CardCategoryType.Guildians);
        }

        public void SetDefaultCategory()
        {
            categorySelectionView.SubCategoryListView.ChangeSubCategory(defaultGuildianSubCategory);
            // Set after the sub-category change, so if that change reaches onSubCategoryChanged
            // here, it runs silently.
            playSounds = true;
        }

        public void Destroy()
        {
            // Drops outside subscribers before unsubscribing from the view, so nothing further is
            // forwarded.
            this.SubCategoryItemIDSelected = null;
            this.categorySelectionView.CategoryListView.CategoryChanged -= this.onCategoryChanged;
            this.categorySelectionView.SubCategoryListView.SubCategoryChanged -= this.onSubCategoryChanged;   
        }

        private void buildGuildiansSubCategory()
        {
            List<ItemModel> guildianModels = playerInventoryModel.GetAllItemsOfType<GuildianItemModel>();

            for (int i = 0; i < guildianModels.Count; i++)
            {
                ItemModel m = guildianModels[i];
                // The badge shows the stacked count, and the row uses the guildian rarity colour.
                var listElem = categorySelectionView.SubCategoryListView.AddListElem(m.ID, m.Name, m.StackedCount, Color.white, RarityConstants.RARITY_TEXT_TO_COLOR[RarityType.Guildian]);
                guildiansSubCategoryElems.Add(listElem);
                // If several items match, the last one becomes the default; if none match, the
                // default stays null.
                if ((m as GuildianItemModel).GuildianType == GuildianTypes.LUKEY_THE_LEUCORRHUS)
                {
                    defaultGuildianSubCategory = listElem;
                }
            }
        }

        private void buildQuestsSubCategory()
        {
            List<ItemModel> zoneKeyModels = playerInventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();
            // One slot per zone, indexed by the zone's zero-based list index. This way the rows
            // come out in zone order, not inventory order.
            ZoneKeyModelPair[] pairs = new ZoneKeyModelPair[worldModel.AllZoneModels.Length];
            for (int i = 0; i < zoneKeyModels.Count; i++)
            {
                ZoneKeyItemModel item = zoneKeyModels[i] as ZoneKeyItemModel;
                // Keys with zone index 0 or 11 get no row.
                if (item.ZoneIndex == 0 || item.ZoneIndex == 11)
                {
                    continue;
                }
                // Zone IDs are built from the key's index; for example, index 3 looks up "zone3".
                ZoneModel zm = worldModel.GetZoneModelByID("zone" + item.ZoneIndex);
                // Only the first key found for a zone is kept; later duplicates are skipped.
                if (pairs[zm.ZeroBasedListIndex] != null)
                {
                    continue;
                }
                pairs[zm.ZeroBasedListIndex] = new ZoneKeyModelPair(item, zm);
            }
            for (int i = 0; i < pairs.Length; i++)
            {
                if (pairs[i] != null)
                {
                    var questListElem = categorySelectionView.SubCategoryListView.AddListElem(
                        pairs[i].ZoneKeyItemModel.ID, 
                        pairs[i].ZoneModel.zoneTitle, 
                        pairs[i].ZoneModel.ZeroBasedListIndex + 1,
                        Color.white,
                        RarityConstants.RARITY_TEXT_TO_COLOR[RarityType.Uncommon]
                    );
                    // The row for the zone-1 key is the first quest default; it stays null if
                    // there is no such key.
                    if (pairs[i].ZoneKeyItemModel.ZoneIndex == 1)
                    {
                        defaultQuestSubCategory = questListElem;
                    }
                    questsSubCategoryElems.Add(questListElem);
                }
            }
        }

        private void onCategoryChanged(CardCategoryType cardCategoryType)
        {
            // Stored first because onSubCategoryChanged reads it to decide which remembered row to
            // update.
            this.currentCardCategoryType = cardCategoryType;
            string title = string.Empty;
            List<SubCategoryListElemView> currentSubCats = null;
            List<SubCategoryListElemView> otherSubCats = null;
            if (cardCategoryType == CardCategoryType.Guildians)
            {
                title = localizationController.GetTranslationForToken(TOKEN_GLOBAL_PREFIX + CardCategoryType.Guildians.ToString().ToLower());
                currentSubCats = guildiansSubCategoryElems;
                otherSubCats = questsSubCategoryElems;
                categorySelectionView.SubCategoryListView.ChangeSubCategory(defaultGuildianSubCategory);
            }
            else
            {
                // Every category other than Guildians is handled as Quests.
                title = localizationController.GetTranslationForToken(TOKEN_GLOBAL_PREFIX + CardCategoryType.Quests.ToString().ToLower());
                currentSubCats = questsSubCategoryElems;
                otherSubCats = guildiansSubCategoryElems;
                // Passes the remembered row, so returning to a category restores its last
                // selection.
                categorySelectionView.SubCategoryListView.ChangeSubCategory(defaultQuestSubCategory);
            }
            categorySelectionView.SetTitleText(title);
            // Both row lists share one list view, so the other category's rows are hidden and this
            // category's rows are shown.
            for (int i = 0; i < otherSubCats.Count; i++)
            {
                otherSubCats[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < currentSubCats.Count; i++)
            {
                currentSubCats[i].gameObject.SetActive(true);
            }
            if (playSounds)
            {
                SoundController.PlaySoundClip("BookClose");
            }
        }

        private void onSubCategoryChanged(SubCategoryListElemView subCategoryListElemView)
        {
            if (this.currentCardCategoryType == CardCategoryType.Guildians)
            {
                // Remembers the pick per category, so onCategoryChanged can restore it later.
                defaultGuildianSubCategory = subCategoryListElemView;
            }
            else
            {
                defaultQuestSubCategory = subCategoryListElemView;
            }
            // A null row is still stored as the default above, but no ID is forwarded for it.
            if (this.SubCategoryItemIDSelected != null && subCategoryListElemView != null)
            {
                this.SubCategoryItemIDSelected(subCategoryListElemView.ID);
            }
            if (playSounds)
            {
                SoundController.PlaySoundClip("Paper");
            }
        }
    }
}
