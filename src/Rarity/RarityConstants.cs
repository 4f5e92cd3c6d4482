/*
 * Static lookup tables keyed by rarity: a duplicate gold reward, a display colour, a text colour,
 * and a reverse map from label strings to RarityType. The tables cover different sets of rarities,
 * so an indexer lookup for a rarity a table lacks throws KeyNotFoundException.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Rarity
{
    public static class RarityConstants
    {
        public const string RARITY_TYPE_KEY = "RarityType";

        /// <summary>
        /// Covers Common to Legendary only, so Guildian and None have no entry. Amounts rise from
        /// 100,000 to 1,000,000,000, and each text spells out the same number.
        /// </summary>
        public static readonly Dictionary<RarityType, DuplicateGoldData> RARITY_TO_DUPE_GOLD = new Dictionary<RarityType, DuplicateGoldData>
        {
            {RarityType.Common, new DuplicateGoldData(100000, "100 Thousand")},
            {RarityType.Uncommon, new DuplicateGoldData(200000, "200 Thousand")},
            {RarityType.Rare, new DuplicateGoldData(500000, "500 Thousand")},
            {RarityType.Epic, new DuplicateGoldData(10000000, "10 Million")},
            {RarityType.Legendary, new DuplicateGoldData(1000000000, "1 Billion")}
        };

        /// <summary>
        /// Channels are bytes from 0 to 255 with full alpha. Guildian has a colour here but None
        /// does not.
        /// </summary>
        public static readonly Dictionary<RarityType, Color32> RARITY_TO_COLOR = new Dictionary<RarityType, Color32>
        {
            {RarityType.Common, new Color32(240, 240, 240, 255)},
            { RarityType.Uncommon,new Color32(0, 255, 0, 255)},
            {RarityType.Rare, new Color32(85, 149, 255, 255)},
            {RarityType.Epic, new Color32(255, 0, 255, 255)},
            {RarityType.Legendary, new Color32(255, 216, 0, 255)},
            {RarityType.Guildian, new Color32(63, 63, 63, 255)}
        };

        /// <summary>
        /// Only Common gets dark text, and its entry in RARITY_TO_COLOR is near-white. Guildian's
        /// text colour differs from the white shared by Uncommon to Legendary.
        /// </summary>
        public static readonly Dictionary<RarityType, Color32> RARITY_TEXT_TO_COLOR = new Dictionary<RarityType, Color32>
        {
            {RarityType.Common, new Color32(64, 64, 64, 255)},
            {RarityType.Uncommon, new Color32(255, 255, 255, 255)},
            {RarityType.Rare, new Color32(255, 255, 255, 255)},
            {RarityType.Epic, new Color32(255, 255, 255, 255)},
            {RarityType.Legendary, new Color32(255, 255, 255, 255)},
            {RarityType.Guildian, new Color32(255, 255, 64, 255)}
        };

        /// <summary>
        /// "All Rarities" maps to None, and Guildian has no label here.
        /// </summary>
        public static readonly Dictionary<string, RarityType> RARITY_LABEL_TO_ENUM = new Dictionary<string, RarityType>
        {
            {"All Rarities", RarityType.None},
            {"Common", RarityType.Common},
            {"Uncommon", RarityType.Uncommon},
            {"Rare", RarityType.Rare},
            {"Epic", RarityType.Epic},
            {"Legendary", RarityType.Legendary}
        };
    }
}
