/*
 * Serialized Unity data holding one multiplier set per prestige difficulty, grouped under
 * inspector headers. GetMultipliersSetForDifficultyType picks the set matching a difficulty and
 * writes that difficulty onto it, because the set's own type field is not serialized.
 */
using UnityEngine;
using System;

namespace Prestige
{
    [Serializable]
    public class PrestigeMultipliersModel
    {
        [Header("Difficulty Multiplier Sets")]
        public PrestigeMultipliersSet Normal;
        public PrestigeMultipliersSet Stalwart;
        public PrestigeMultipliersSet Hardy;
        public PrestigeMultipliersSet Brawny;
        public PrestigeMultipliersSet Mighty;
        public PrestigeMultipliersSet Supreme;

        /// <summary>
        /// Returns the stored set object itself, so the assignment after the switch changes the
        /// shared set that every holder of it sees.
        /// </summary>
        public PrestigeMultipliersSet GetMultipliersSetForDifficultyType(PrestigeDifficultyType prestigeDifficultyType)
        {
            PrestigeMultipliersSet set = null;
          
            switch(prestigeDifficultyType)
            {
                case PrestigeDifficultyType.Normal:
                    set = Normal;
                    break;
                case PrestigeDifficultyType.Stalwart:
                    set = Stalwart;
                    break;
                case PrestigeDifficultyType.Hardy:
                    set = Hardy;
                    break;
                case PrestigeDifficultyType.Brawny:
                    set = Brawny;
                    break;
                case PrestigeDifficultyType.Mighty:
                    set = Mighty;
                    break;
                case PrestigeDifficultyType.Supreme:
                    set = Supreme;
                    break;
                    
                // Any value outside the six named cases throws instead of returning null.
                default:
                    throw new Exception("Unmapped PrestigeDifficultyType : " + prestigeDifficultyType.ToString());
            }
            // Runs only after a case has matched, since the default case throws first.
            set.PrestigeDifficultyType = prestigeDifficultyType;
            return set;
        }
    }

    [Serializable]
    public class PrestigeMultipliersSet
    {
        /// <summary>
        /// Not serialized, so it keeps its default until GetMultipliersSetForDifficultyType fills
        /// it in.
        /// </summary>
        [NonSerialized]
        public PrestigeDifficultyType PrestigeDifficultyType;

        [Header("Node Stats Multipliers")]
        public float BossStatsMultiplier = 1;
        public float BattleStatsMultiplier = 1;
        public float ExploreStatsMultiplier = 1;

        [Header("Node Gold Mult (less than Stats)")]
        public float BossGoldMultiplier = 1;
        public float BattleGoldMultiplier = 1;
        public float ExploreGoldMultiplier = 1;

        [Header("Node XP Mult (less than Stats)")]
        public float BossXpMultiplier = 1;
        public float BattleXpMultiplier = 1;
        public float ExploreXpMultiplier = 1;

        [Header("Unlock Cost")]
        public float PrestigeLevelUnlockCost = 1;

        [Header("Guildian Ability Multipliers")]
        public float GuildianAbilityPrestigeMultiplier = 1;
        
        [Header("Ascension Points on Completion")]
        public int SkillPointsOnCompletion = 1;

        [Header("Recommended Level")]
        public int RecommendedLevel = 1;
    }
}
