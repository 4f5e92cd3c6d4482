/*
 * Precomputes the six rows of the quest upgrade table. For each parameter slot it records the
 * parameter type, the current value and the value after buying levelDifference more levels, both
 * as display strings. The slot order is progress, effect, recharge, currency, experience and loot
 * drop. A slot whose type is None, or a loot slot that does not apply, gets null strings.
 */
using System;
using Prestige;
using Rarity;
using Utils;
using World.Zones.Quests;

namespace UI.Quests {
    public struct QuestUIUpgradeDataStruct {
        public QuestParameter[] QuestParametersRows;
        public string[] currentValues;
        public string[] upgradedValues;

        public QuestUIUpgradeDataStruct(QuestModel questModel, int levelDifference, float range, PrestigeMultipliersSet ZonePrestigeMultipliersSet, float zoneTurnFrequency) {
            QuestParametersRows = new QuestParameter[6];
            currentValues = new string[6];
            upgradedValues = new string[6];

            // The target level is capped at MaxLevel - 1: Level 8 plus a difference of 5 with
            // MaxLevel 10 gives 9.
            int nextLevel = questModel.Level + levelDifference < questModel.MaxLevel ? questModel.Level + levelDifference : questModel.MaxLevel - 1;

            QuestParametersRows[0] = questModel.QuestTypeData.GetProgressParameterType();
            if(QuestParametersRows[0] == QuestParameter.None) {
                currentValues[0] = null;
                upgradedValues[0] = null;
            }else {
                double upgradedText = questModel.QuestTypeData.GetTotalProgress(nextLevel, questModel.TotalProgressParams.BaseValue, questModel.TotalProgressParams.GrowthRate, questModel.TotalProgressParams.LimitToInfinity,ZonePrestigeMultipliersSet);
                // The upgraded total is raised to at least 1 before the gain is taken from it.
                if (upgradedText < 1) { upgradedText = 1; }
                currentValues[0] = NumberUtils.GetSuffixedStringFromNumber(questModel.TotalProgress);
                // The upgrade column shows a "+" gain over the current total rather than the new
                // total.
                upgradedValues[0] = "+"+ NumberUtils.GetSuffixedStringFromNumber(upgradedText - questModel.TotalProgress);
            }

            QuestParametersRows[1] = questModel.QuestTypeData.GetEffectParameterType();
            if (QuestParametersRows[1] == QuestParameter.None) {
                currentValues[1] = null;
                upgradedValues[1] = null;
            } else {
                double nextEffectAmount = questModel.QuestTypeData.GetEffectAmount(nextLevel, questModel.EffectAmountParams.BaseValue, questModel.EffectAmountParams.GrowthRate, questModel.EffectAmountParams.LimitToInfinity, ZonePrestigeMultipliersSet);
                // The effect is shown as a band of plus or minus range around the amount, so 100
                // with range 0.1 gives 90-110. When both ends format to the same suffixed string,
                // a single value is shown.
                string lowTextToSet = NumberUtils.GetSuffixedStringFromNumber(questModel.EffectAmount * (1f - range));
                string highTextToSet = NumberUtils.GetSuffixedStringFromNumber(questModel.EffectAmount * (1f + range));
                if (lowTextToSet == highTextToSet) {
                    currentValues[1] = lowTextToSet;
                } else {
                    currentValues[1] = lowTextToSet+"-"+ highTextToSet;
                }

                // Unlike the other rows, the upgraded effect shows the new band itself, not a
                // difference.
                lowTextToSet = NumberUtils.GetSuffixedStringFromNumber(nextEffectAmount * (1f - range));
                highTextToSet = NumberUtils.GetSuffixedStringFromNumber(nextEffectAmount * (1f + range));
                if (lowTextToSet == highTextToSet) {
                    upgradedValues[1] = lowTextToSet;
                } else {
                    upgradedValues[1] = lowTextToSet + "-" + highTextToSet;
                }
            }

            QuestParametersRows[2] = questModel.QuestTypeData.GetRechargeParameterType();
            if (QuestParametersRows[2] == QuestParameter.None) {
                currentValues[2] = null;
                upgradedValues[2] = null;
            } else {
                double nextRechargeTurns = questModel.QuestTypeData.GetRechargeTurns(nextLevel, questModel.RechargeTurnsParams.DecreaseRate, questModel.RechargeTurnsParams.BaseTurns, questModel.RechargeTurnsParams.LowerLimit);
                // Turns become time by multiplying by zoneTurnFrequency and flooring. The upgraded
                // column is the change: frequency 2 with recharge going from 10 to 8 turns gives
                // 20 and -4.
                currentValues[2] = NumberUtils.GetSuffixedStringTime((int)Math.Floor(zoneTurnFrequency * questModel.RechargeTurns));
                upgradedValues[2] = NumberUtils.GetSuffixedStringTime((int)Math.Floor(zoneTurnFrequency * (nextRechargeTurns - questModel.RechargeTurns)));
            }

            QuestParametersRows[3] = questModel.QuestTypeData.GetCurrencyParameterType();
            if (QuestParametersRows[3] == QuestParameter.None) {
                currentValues[3] = null;
                upgradedValues[3] = null;
            } else {
                double nextCurrencyOutput = questModel.QuestTypeData.GetCurrencyOutput(nextLevel, questModel.CurrencyOutputParams.BaseValue, questModel.CurrencyOutputParams.GrowthRate, questModel.CurrencyOutputParams.LimitToInfinity, ZonePrestigeMultipliersSet);
                currentValues[3] = NumberUtils.GetSuffixedStringFromNumber(questModel.CurrencyOutput);
                // As with progress, the currency column shows the gain over current output.
                upgradedValues[3] = "+"+ NumberUtils.GetSuffixedStringFromNumber(nextCurrencyOutput- questModel.CurrencyOutput);
            }

            QuestParametersRows[4] = questModel.QuestTypeData.GetExperienceParameterType();
            if (QuestParametersRows[4] == QuestParameter.None) {
                currentValues[4] = null;
                upgradedValues[4] = null;
            } else{
                double nextExperienceGained = questModel.QuestTypeData.GetExperienceGained(nextLevel, questModel.ExperienceGainedParams.BaseValue, questModel.ExperienceGainedParams.GrowthRate, questModel.ExperienceGainedParams.LimitToInfinity, ZonePrestigeMultipliersSet);
                currentValues[4] = NumberUtils.GetSuffixedStringFromNumber(questModel.ExperienceGained);
                upgradedValues[4] = "+"+ NumberUtils.GetSuffixedStringFromNumber(nextExperienceGained- questModel.ExperienceGained);
            }

            QuestParametersRows[5] = questModel.QuestTypeData.GetLootDropParameterType();
            if (QuestParametersRows[5] == QuestParameter.None) {
                currentValues[5] = null;
                upgradedValues[5] = null;
            } else {
                // The loot row is blanked when Y_Intersect is zero or the drop percentage is
                // negative.
                if (questModel.LootDropPercentageParams.Y_Intersect == 0 || questModel.LootDropPercentage < 0) {
                    currentValues[5] = null;
                    upgradedValues[5] = null;
                }else {
                    int bonusChest = PrestigeConstants.GetBonusChestsForPrestigeLevel(ZonePrestigeMultipliersSet.PrestigeDifficultyType);
                    int lootDropUpgrades = PrestigeConstants.GetChestRarityUpgradeForPrestigeLevel(ZonePrestigeMultipliersSet.PrestigeDifficultyType);

                    // The prestige rarity steps are added directly to the rarity's enum value.
                    RarityType lootDropChestRarity = questModel.LootRarity + lootDropUpgrades;

                    // With one chest only the rarity name is shown; otherwise a count is appended,
                    // as in " X2".
                    if(bonusChest == 1) {
                        currentValues[5] = lootDropChestRarity.ToString();
                    }else {
                        currentValues[5] = lootDropChestRarity + " X" + bonusChest;
                    }

                    // The loot row has no upgrade value, so it gets an empty string rather than
                    // the null used for skipped rows.
                    upgradedValues[5] = string.Empty;
                }
            }
        }
    }
}
