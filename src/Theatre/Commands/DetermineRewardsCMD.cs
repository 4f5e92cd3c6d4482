/*
 * Decides what the Theatre scene offers. While the next showing date is in the future, the handler
 * gets the seconds left and no rewards. Otherwise the saved reward IDs are reused if every one is
 * found in the catalog. If not, a new pair is drawn: one guildian buff whose target type the
 * player owns and one zone buff whose zone the player holds a key for, and the pair's IDs are
 * saved. showRewards then localizes the items, builds one view entry per reward with a shared gem
 * cost, and calls the handler with 0 and the entries.
 */
using System;
using System.Collections.Generic;
using Inventory;
using Inventory.AccountBuffs;
using Inventory.Buffs;
using Inventory.Guildians;
using Inventory.Localization;
using Inventory.ZoneKeys;
using Net.Services.AdWatch;
using Player;
using UI;
using UnityEngine;
using UnityEngine.Assertions;
using DIFramework;

namespace Theatre.Commands
{
    public class DetermineRewardsCMD
    {
        /// <summary>
        /// Index 0 holds a guildian buff and index 1 holds a zone buff.
        /// </summary>
        private const int NUM_REWARD_ITEMS = 2;

        private TheatreSceneView theatreSceneView;
        private Action<int, RewardListElemView[]> onCompleteHandler;
        private CatalogModel catalogModel;
        private ItemLocalizationController itemLocalizationController;
        private PlayerModel playerModel;
        private AdWatchSaveDataService adWatchSaveDataService;

        public DetermineRewardsCMD(TheatreSceneView theatreSceneView, 
            Action<int, RewardListElemView[]> onCompleteHandler)
        {
            this.theatreSceneView = theatreSceneView;
            this.onCompleteHandler = onCompleteHandler;

            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
            itemLocalizationController = AppContext.Container.GetRegisteredInstance<ItemLocalizationController>();
            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            adWatchSaveDataService = AppContext.Container.GetRegisteredInstance<AdWatchSaveDataService>();
        }

        public void Execute()
        {
            // A result above 0 means the next showing is still in the future.
            if (DateTime.Compare(playerModel.AdWatchDataModel.NextShowingDate, DateTime.UtcNow) > 0)
            {
                int showingTime = showNextShowingTime(DateTime.UtcNow, playerModel.AdWatchDataModel.NextShowingDate);
                onCompleteHandler(showingTime, null);

                return;
            }


            playerModel.AdWatchDataModel.TryResetRewardsAndCostMultiplier();

            ItemModel[] rewardItemModels = null;
            
            // Saved IDs are reused so reopening the scene shows the same rewards. One ID missing
            // from the catalog discards the whole saved set and a fresh pair is drawn.
            if(playerModel.AdWatchDataModel.RewardIDs != null)
            {
                string[] rewardIds = playerModel.AdWatchDataModel.RewardIDs;
                rewardItemModels =  new ItemModel[rewardIds.Length];
                for (int i = 0; i < rewardIds.Length; i++)
                {
                    ItemModel item = catalogModel.GetItemByID(rewardIds[i]);
                    if (item == null)
                    {
                        showRewards(determineNewItems());
                        return;
                    }
                    rewardItemModels[i] = item;
                }
            }
            else
            {
                showRewards(determineNewItems());
                return;
            }

            showRewards(rewardItemModels);
        }

        private int showNextShowingTime(DateTime now, DateTime nextShowing)
        {
            TimeSpan nextShowingTimeSpan = nextShowing - now;
            theatreSceneView.ShowNextShowingTime(nextShowingTimeSpan);
            
            // The value is truncated and then 1 is added, so 12.4 s becomes 13 and the wait always
            // lasts at least as long as the real remaining time.
            int returnTime = (int)nextShowingTimeSpan.TotalSeconds + 1;
            return returnTime;
        }

        private ItemModel[] determineNewItems()
        {
            List<ItemModel> allBuffItems = catalogModel.GetAllItemsOfType<AccountBuffItemModel>();
            if (allBuffItems == null)
            {
                Debug.LogWarning("Can't determine new rewards.");
                // This null is passed straight to showRewards by Execute.
                return null;
            }
            else
            {
                List<ItemModel> playerOwnedGuildians = playerModel.InventoryModel.GetAllItemsOfType<GuildianItemModel>();
                List<ItemModel> playerOwnedZoneKeys = playerModel.InventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();

                List<ItemModel> validGuildianCombos = new List<ItemModel>();
                List<ItemModel> validZoneCombos = new List<ItemModel>();

                for (int i = 0; i < allBuffItems.Count; ++i)
                {
                    ItemModel item = allBuffItems[i];
                    BuffTargetType buffTargetType = item.BuffModel.BuffTargetType;

                    switch (buffTargetType)
                    {
                        case BuffTargetType.GuildianType:
                            // The sub-type's raw value is parsed as an integer and cast to
                            // GuildianType. int.Parse throws on text that is not a number.
                            if (playerOwnsGuildianOfType((GuildianType)(int.Parse(item.BuffModel.BuffTargetSubType.RawVal)), playerOwnedGuildians))
                            {
                                validGuildianCombos.Add(item);
                            }
                            break;
                        case BuffTargetType.Zone:
                            // For zone buffs the raw value is the zone index, matched against the
                            // ZoneIndex of the player's keys.
                            if (playerOwnsKeyForZoneIndex(int.Parse(item.BuffModel.BuffTargetSubType.RawVal), playerOwnedZoneKeys))
                            {
                                validZoneCombos.Add(item);
                            }
                            break;
                        default:
                            Debug.LogError("Unsupported buff type " + buffTargetType);
                            break;
                    }
                }

                // Both kinds are required. If either list is empty, an empty array is returned,
                // nothing is saved, and showRewards adds no entries.
                if (validGuildianCombos.Count == 0 || validZoneCombos.Count == 0)
                {
                    Debug.LogWarning("No valid reward candidates for the player.");
                    return new ItemModel[0];
                }

                ItemModel[] chosenComboItems = new ItemModel[NUM_REWARD_ITEMS];
                // Random.Range with integers excludes the upper bound, so every index is valid;
                // empty lists are handled above.
                chosenComboItems[0] = validGuildianCombos[UnityEngine.Random.Range(0, validGuildianCombos.Count)];
                chosenComboItems[1] = validZoneCombos[UnityEngine.Random.Range(0, validZoneCombos.Count)];

                // The IDs are saved so later Execute calls reuse this same pair.
                playerModel.AdWatchDataModel.RewardIDs = new string[]{chosenComboItems[0].ID, chosenComboItems[1].ID};
                adWatchSaveDataService.SavePlayerAdWatchDataModel(playerModel.AdWatchDataModel);

                return chosenComboItems;
            }
        }

        private bool playerOwnsGuildianOfType(GuildianType guildianType, List<ItemModel> playerOwnedGuildians)
        {
            // Linear scan that returns true on the first owned guildian of the type.
            for (int i = 0; i < playerOwnedGuildians.Count; ++i)
            {
                if ((playerOwnedGuildians[i] as GuildianItemModel).GuildianType == guildianType)
                {
                    return true;
                }
            }

            return false;
        }

        private bool playerOwnsKeyForZoneIndex(int zoneIndex, List<ItemModel> playerOwnedZoneKeys)
        {
            // Linear scan that returns true on the first key with the zone index.
            for (int i = 0; i < playerOwnedZoneKeys.Count; ++i)
            {
                if ((playerOwnedZoneKeys[i] as ZoneKeyItemModel).ZoneIndex == zoneIndex)
                {
                    return true;
                }
            }

            return false;
        }

        private void showRewards(ItemModel[] rewardItemModels)
        {
            theatreSceneView.ShowRewardsView();

            // The no-ads text shows only when ad watching is supported and gem costs are in use.
            theatreSceneView.NoAdsAvailableText.gameObject.SetActive(playerModel.AdWatchDataModel.IsAdWatchSupported && playerModel.AdWatchDataModel.UsingGemCosts());

            for (int i = 0; i < rewardItemModels.Length; ++i)
            {
                itemLocalizationController.LocalizeItemModel(rewardItemModels[i]);
            }

            // A single gem cost is read once and applied to every entry.
            int gemsCost = playerModel.AdWatchDataModel.GetGemsCost();

            RewardListElemView[] rewardElems = new RewardListElemView[rewardItemModels.Length];
            for (int i = 0; i < rewardItemModels.Length; ++i)
            {
                AccountBuffItemModel assert_item = (rewardItemModels[i] as AccountBuffItemModel);
                // The texture is loaded from Resources by the buff's card image name under
                // Cards/ImageTextures/.
                string texturePath = "Cards/ImageTextures/" + assert_item.BuffViewAssetsData.CardImageName;
                Sprite rewardSprite = null;

                Texture2D textureFromResource = Resources.Load<Texture2D>(texturePath);
                // A missing texture is logged and the entry is still added, with a null sprite.
                if (textureFromResource == null)
                {
                    Debug.LogWarning("Couldn't load buff reward image texture from asset at path: " + texturePath);
                }
                else
                {
                    rewardSprite = Sprite.Create(textureFromResource, 
                        new Rect(0f, 0f, textureFromResource.width, textureFromResource.height), 
                        new Vector2(0.5f, 0.5f));
                }

                rewardElems[i] = theatreSceneView.RewardSelectionView.AddEntry(assert_item, rewardSprite, gemsCost);
            }

            // A wait of 0 tells the handler the rewards are ready in the given entries.
            onCompleteHandler(0, rewardElems);
        }
    }
}
