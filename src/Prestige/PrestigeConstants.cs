/*
 * Holds prestige resource paths plus helpers that turn a PrestigeDifficultyType's name or
 * underlying value into localisation tokens, unlock text and chest rewards.
 */
using World.Zones;

namespace Prestige
{
    public static class PrestigeConstants
    {
        public const string MODEL_RESOURCE_PATH = "Prestige/PrestigeMultipliersModel";
        public const string UI_PREFABS_PATH = "Prestige/UIPrefabs/";
        public const string PRESTIGE_METEOR_PREFAB_NAME = "PrestigeUIMeteor";

        private const string DIFFICULTY_TOKEN_PREFIX = "global.difficulty.enum.";

        // UI Text
        private const string PRESTIGE_BOSS_NODES_UNLOCK_TEXT = "Build all Boss Nodes.";

        // Rarity uogrades
        private const int LEVELS_TO_PRESTIGE_RARITY_INCREASE = 4;
        // Bonus chests
        private const int LEVELS_FOR_BONUS_CHESTS = 2;

        public static string GetLocalizationTokenForDifficulty(PrestigeDifficultyType prestigeDifficultyType)
        {
            // For example, Hardy yields "global.difficulty.enum.hardy".
            return DIFFICULTY_TOKEN_PREFIX + prestigeDifficultyType.ToString().ToLower();
        }

        public static string BuildUnlockConditionText(bool levelReqsMet, int requiredLevel, bool allBossesBuilt)
        {
            // requiredLevel is zero-based, so 9 shows as "Reach Level 10". With both conditions
            // unmet the two lines are joined by a newline, and with both met the result is empty.
            string unlockConditionsText = levelReqsMet ? string.Empty : "-Reach Level " + (requiredLevel + 1);
            if (!allBossesBuilt)
            {
                if (!string.IsNullOrEmpty(unlockConditionsText))
                {
                    unlockConditionsText += "\n";
                }
                unlockConditionsText += "-" + PRESTIGE_BOSS_NODES_UNLOCK_TEXT;
            }
            return unlockConditionsText;
        }

        public static int GetChestRarityUpgradeForPrestigeLevel(PrestigeDifficultyType prestigeDifficultyType)
        {
            // Integer division by 4, so underlying values 0–3 give 0 and 4–7 give 1.
            return (int)prestigeDifficultyType / LEVELS_TO_PRESTIGE_RARITY_INCREASE;
        }

        /// <summary>
        /// Example: underlying value 6 gives 6 % 4 = 2 and 2 / 2 = 1, so 2 chests; values 4 and 5
        /// give 1.
        /// </summary>
        public static int GetBonusChestsForPrestigeLevel(PrestigeDifficultyType prestigeDifficultyType)
        {
            // Base value of 1, plus 1 extra chest per LEVELS_FOR_BONUS_CHESTS levels within the current rarity tier
            return 1 + ((int)prestigeDifficultyType % LEVELS_TO_PRESTIGE_RARITY_INCREASE) / LEVELS_FOR_BONUS_CHESTS;
        }
    }
}
