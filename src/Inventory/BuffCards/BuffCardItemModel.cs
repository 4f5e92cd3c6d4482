/*
 * Models a stackable buff card whose level is limited by how many copies the player holds. The
 * constructor builds both the buff and its view asset names from the same custom-data JSON string.
 * ParseCardBuffLevel stores a saved level in a private field. CopyMainDataFrom later lowers that
 * level until the stack can pay for it and, for catalog sources, writes it into BuffModel. The
 * progress helpers read cumulative card requirements from BuffModel to report spare cards and
 * progress toward the next level.
 */
using Inventory.Buffs;
using Rarity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Inventory.BuffCards
{
    public class BuffCardItemModel : ItemModel
    {
        private const string BUFF_LEVEL_KEY = "BuffLevel";

        public BuffViewAssetsData BuffViewAssetsData;
        /// <summary>
        /// Level read by ParseCardBuffLevel; it reaches BuffModel only through CopyMainDataFrom,
        /// and only when the source is a catalog item.
        /// </summary>
        private int level_ZeroBased;

        public BuffCardItemModel() { }

        public BuffCardItemModel(string id, string name, string description, RarityType rarityType, int stackedCount, string[] firstTimeRewardIDs, bool showFirstTimeReward, string customData = null) : base(id, name, description, ItemType.Card, rarityType, stackedCount, firstTimeRewardIDs, showFirstTimeReward)
        {
            if (customData!=null)
            {
                BuffModel = BuffModel.FromRaw(customData);
                BuffViewAssetsData = JsonUtility.FromJson<BuffViewAssetsData>(customData);
            }
        }

        /// <summary>
        /// Returns the copies beyond the cumulative requirement of the current level, e.g. 7
        /// stacked with 5 required gives 2. With no BuffModel, every stacked copy counts as
        /// unconsumed.
        /// </summary>
        public int GetNumUnconsumedCards()
        {
            if (BuffModel == null)
            {
                return StackedCount;
            }

            int numRequiredCards = BuffModel.GetNumRequiredCardsForZeroBasedLevel(BuffModel.Level_ZeroBased);
            return StackedCount - numRequiredCards;
        }

        /// <summary>
        /// Requirements are cumulative, so the step to the next level is their difference. Example
        /// at zero-based level 1, with 2 cards required there and 5 at level 2: 4 stacked gives
        /// delta 3, relative 2 and progress about 0.67, while 6 stacked caps relative at the delta
        /// and gives progress 1.
        /// </summary>
        public BuffCardLevelProgressData GetLevelProgressData()
        {
            int currentZeroBasedLevel = BuffModel.Level_ZeroBased;

            BuffCardLevelProgressData progressData = new BuffCardLevelProgressData
            {
                CurrentOneBasedLevel = currentZeroBasedLevel + 1,
                NextOneBasedLevel = currentZeroBasedLevel + 2,
                DeltaCardsForNextLevel = BuffModel.GetNumRequiredCardsForZeroBasedLevel(currentZeroBasedLevel + 1) -
                                         BuffModel.GetNumRequiredCardsForZeroBasedLevel(currentZeroBasedLevel)
            };


            if (StackedCount > BuffModel.GetNumRequiredCardsForZeroBasedLevel(currentZeroBasedLevel + 1))
            {
                progressData.RelativeNumCards = progressData.DeltaCardsForNextLevel;
            }
            else
            {
                progressData.RelativeNumCards = StackedCount - BuffModel.GetNumRequiredCardsForZeroBasedLevel(currentZeroBasedLevel);
            }

            progressData.NormalizedProgress = (float)progressData.RelativeNumCards / progressData.DeltaCardsForNextLevel;

            if (progressData.NormalizedProgress > 1f)
            {
                progressData.NormalizedProgress = 1f;
            }

            return progressData;
        }

        /// <summary>
        /// A missing dictionary or a missing BuffLevel key resets the level to 0; a present but
        /// non-numeric value makes Int32.Parse throw.
        /// </summary>
        public void ParseCardBuffLevel(Dictionary<string, string> customData)
        {
            if(customData==null||!customData.ContainsKey(BUFF_LEVEL_KEY))
            {
                level_ZeroBased = 0;
                return;
            }

            level_ZeroBased = Int32.Parse(customData[BUFF_LEVEL_KEY]);
        }

        public override void CopyMainDataFrom(ItemModel source)
        {
            BuffCardItemModel castedSource = source as BuffCardItemModel;
            if(castedSource==null)
            {
                throw new Exception("Must be CardItemModel");
            }

            base.CopyMainDataFrom(source);
            // View assets come from the source's own Clone, and a null value stays null.
            BuffViewAssetsData = castedSource.BuffViewAssetsData?.Clone();
            if (BuffModel == null)
            {
                return;
            }

            // "clamp" card level to what's currently supported by the card's actual instance quantity
            int numRequiredCardsInclusiveForCurrentLevel = BuffModel.GetNumRequiredCardsForZeroBasedLevel(level_ZeroBased);
            // Example: if level 3 needs 10 cards, level 2 needs 5 and the stack holds 6, the loop
            // steps down once and stops at level 2.
            while(numRequiredCardsInclusiveForCurrentLevel > StackedCount)
            {
                level_ZeroBased--;
                numRequiredCardsInclusiveForCurrentLevel = BuffModel.GetNumRequiredCardsForZeroBasedLevel(level_ZeroBased);
            }

            // Only catalog sources push the clamped level into BuffModel, and the multiplicative
            // step flag is true only for common cards targeting guildian types.
            if (source.IsCatalogItem)
            {
                BuffModel.Level_ZeroBased = level_ZeroBased;
                BuffModel.IsLevelStepMultiplicative = RarityType == RarityType.Common && BuffModel.BuffTargetType == BuffTargetType.GuildianType;  // special case ftw...
            }
        }

        /// <summary>
        /// Builds an empty card and fills it through CopyMainDataFrom, so the clone passes through
        /// the same level clamp.
        /// </summary>
        public override ItemModel Clone()
        {
            BuffCardItemModel itemModel = new BuffCardItemModel();
            itemModel.CopyMainDataFrom(this);
            return itemModel;
        }
    }
}
