/*
 * Chest item model that adds gold and XP per-level multipliers and a boss flag to ItemModel. The
 * full constructor always passes ItemType.CardsContainer to the base and, when given, reads the
 * chest fields from a JSON customData string. Clone builds an empty chest and runs
 * CopyMainDataFrom, so a copy carries both the base data and the three chest fields.
 */
using System;
using UnityEngine;

namespace Inventory.Chests
{
    public class ChestItemModel : ItemModel
    {
        public const string CHEST_PREFIX = "chest";
        public const string CHEST_ID_SEPERATOR = "_";

        public float GoldPerLevelMultiplier;
        public float XPPerLevelMultiplier;
        public bool IsBossChest;

        public ChestItemModel()
            : base()
        {

        }

        public ChestItemModel(string id, string name, string description, Rarity.RarityType rarityType, int stackedCount, string[] firstTimeRewardIDs, bool showFirstTimeReward, string customData = null)
            : base(id, name, description, ItemType.CardsContainer, rarityType, stackedCount, firstTimeRewardIDs, showFirstTimeReward)
        {
            // With no customData, the multipliers stay 0 and IsBossChest stays false.
            if (customData != null)
            {
                ChestItemModelRaw chestItemModelRaw = JsonUtility.FromJson<ChestItemModelRaw>(customData);

                // Each value is parsed only when its raw string is non-null. InvariantCulture
                // makes "1.5" parse with a dot on any device locale.
                if (chestItemModelRaw.GoldPerLevelMultiplier != null) { GoldPerLevelMultiplier = float.Parse(chestItemModelRaw.GoldPerLevelMultiplier, System.Globalization.CultureInfo.InvariantCulture); }
                if (chestItemModelRaw.XPPerLevelMultiplier != null) { XPPerLevelMultiplier = float.Parse(chestItemModelRaw.XPPerLevelMultiplier, System.Globalization.CultureInfo.InvariantCulture); }
                // The flag is stored as an integer string, and any value above zero means true:
                // "1" gives true, while "0" or "-1" give false.
                if (chestItemModelRaw.IsBossChest != null) { IsBossChest = int.Parse(chestItemModelRaw.IsBossChest) > 0; }
            }
        }

        /// <summary>
        /// Throws unless source is a ChestItemModel. IsBossChest is copied along with the
        /// multipliers.
        /// </summary>
        public override void CopyMainDataFrom(ItemModel source)
        {
            ChestItemModel sourceChestItemModel = source as ChestItemModel;
            if (sourceChestItemModel == null)
            {
                throw new Exception("Must be ChestItemModel");
            }

            // The type check above runs before the base copy, so a wrong source throws before any
            // field changes.
            base.CopyMainDataFrom(source);

            GoldPerLevelMultiplier = sourceChestItemModel.GoldPerLevelMultiplier;
            XPPerLevelMultiplier = sourceChestItemModel.XPPerLevelMultiplier;
            IsBossChest = sourceChestItemModel.IsBossChest;
        }

        public override ItemModel Clone()
        {
            // The parameterless constructor leaves every field at its default until
            // CopyMainDataFrom fills it.
            ChestItemModel clonedChestItemModel = new ChestItemModel();
            clonedChestItemModel.CopyMainDataFrom(this);
            return clonedChestItemModel;
        }

        /// <summary>
        /// JSON shape for customData; all values are read as strings and converted by the
        /// constructor.
        /// </summary>
        public class ChestItemModelRaw
        {
            public string GoldPerLevelMultiplier;
            public string XPPerLevelMultiplier;
            public string IsBossChest;
        }
    }
}
