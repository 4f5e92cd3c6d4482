/*
 * Quest rules for boss quests. Gold, effect, total progress and experience follow a shared growth
 * curve times the boss prestige multipliers, while the level cost uses the curve alone. Progress
 * from a guildian takes the larger of its boss attack and prestige-scaled attack amounts, falling
 * back to total attack. That value is multiplied by the scale of a critical ability that procs.
 * Damage dealt varies with ratios drawn once into a 500-entry ring at construction and read back
 * in order.
 */
using System;
using World.Zones.Guildians;

namespace World.Zones.Quests.QuestTypeData {
    
    [Serializable]
    public class BossQuestTypeData : QuestTypeDataBase {

        private const int NUM_RANGES = 500;
        private const float RANGE_SCALE = 0.01f;

        private int randomRangeIndex;
        /// <summary>
        /// Fixed at construction; the same sequence of variance ratios repeats every 500 hits.
        /// </summary>
        private float[] randomRangeRatios = new float[NUM_RANGES];
        
        public BossQuestTypeData(float damageRangeRatio) {
            for (int i = 0; i < randomRangeRatios.Length; i++) {
                randomRangeRatios[i] = UnityEngine.Random.Range(-damageRangeRatio, damageRangeRatio);
            }
        }
        
        public override QuestType QuestType {
            get { return QuestType.Boss; }
        }

        public override double GetCurrencyOutput(int level, double baseCurrencyOutput, double preInfinityGrowthRate, float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            // level × rate × 0.01 adds linear growth and level^(level × constant × 0.01) - 1 adds
            // the steep part. With base 20, rate 100, constant 2 and level 5 this gives 20 + 5 +
            // 5^0.1 - 1 ≈ 25.17 before the multiplier.
            return (baseCurrencyOutput + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, (level * infinityConstant * RANGE_SCALE)) - 1) * zonePrestigeMultipliersSet.BossGoldMultiplier;
        }

        public override double GetEffectAmount(int level, double baseEffectAmount, double preInfinityGrowthRate, float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            return (baseEffectAmount + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, (level * infinityConstant * RANGE_SCALE)) - 1) * zonePrestigeMultipliersSet.BossStatsMultiplier;
        }

        public override double GetNextLevelCost(int level, double baseNextLevelCost, double preInfinityGrowthRate, float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            // Cost ignores the prestige multipliers.
            return baseNextLevelCost + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, (level * infinityConstant * RANGE_SCALE)) - 1;// not affected by buff potions
        }

        public override int GetRechargeTurns(int level, float decreaseRate, int questBaseRechargeTurns, int lowerLimit) {
            int baseRechargeTurns = questBaseRechargeTurns;
            // Truncated toward zero, then raised to lowerLimit if below it; base 12, level 4 and
            // rate 1.5 give 6.
            int calcRechargeTurns = (int)(baseRechargeTurns - level * decreaseRate);
            return calcRechargeTurns >= lowerLimit ? calcRechargeTurns : lowerLimit;
        }

        public override double GetTotalProgress(int level, double baseTotalProgress, double preInfinityGrowthRate, float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            // Boss progress uses BossStatsMultiplier, the same multiplier as the effect amount.
            return (baseTotalProgress + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, (level) * infinityConstant * RANGE_SCALE) - 1) * zonePrestigeMultipliersSet.BossStatsMultiplier;
        }

        public override double GetExperienceGained(int level, double baseExperienceGained, double preInfinityGrowthRate, float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            return (baseExperienceGained + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, (level) * infinityConstant * RANGE_SCALE) - 1) * zonePrestigeMultipliersSet.BossXpMultiplier;
        }

        public override double GetProgressFromGuildian(GuildianZoneModel guildianZoneModel, ref int criticalProcCount, ref int radarProcCount) {
            var activeAbilities = guildianZoneModel.GuildianItemModel.GetActiveAbilities();
            // Stays -1 if no boss or prestige attack ability is active, or if abilities are
            // disabled, which selects total attack below.
            double attack = -1;
            double attackLevelScale = 1;

            if (!guildianZoneModel.GuildianAbilitiesDisabled) {
                for (int i = 0; i < activeAbilities.Length; i++) {
                    Inventory.Guildians.GuildianAbilityType type = activeAbilities[i].GuildianAbilityType;
                    if (type == Inventory.Guildians.GuildianAbilityType.BossAttack) {
                        double leveledAmount = activeAbilities[i].BuffedAndLeveledAmount;
                        if (leveledAmount > attack) {
                            attack = leveledAmount;
                        }
                    } else if (type == Inventory.Guildians.GuildianAbilityType.PrestigeAttack) {
                        double leveledAmount = activeAbilities[i].BuffedAndLeveledAmount * GuildianAbilityPrestigeMultiplier;
                        if (leveledAmount > attack) {
                            attack = leveledAmount;
                        }
                    } else if (type == Inventory.Guildians.GuildianAbilityType.CriticalAttack && Utils.NumberUtils.GetRandomNormalizedFloat() <= activeAbilities[i].GetLeveledAmount(0)) {
                        attackLevelScale = activeAbilities[i].AmountLevelScale;
                        criticalProcCount++;
                    }
                }
            }

            // Only a positive ability amount is used; otherwise total attack is scaled instead.
            if (attack > 0) {
                return attack * attackLevelScale;
            } else {
                return guildianZoneModel.GetTotalAttack() * attackLevelScale;
            }
        }

        public override bool ApplyEffectToGuildian(double totalEffectAmount, double guildianDefense, bool allDamageDeflected, GuildianZoneController guildianZoneController, int playerLevel) {
            if (allDamageDeflected) {
                return false;
            }
            
            var guildianHealth = totalEffectAmount * (1f + NextRandomRangeRatio());
            // Defense is subtracted after variance and damage never goes negative; effect 200,
            // ratio 0.05 and defense 50 give 160.
            var guildianDamage = guildianDefense > guildianHealth ? 0 : guildianHealth - guildianDefense;
            return guildianZoneController.ApplyDamage(guildianDamage, playerLevel, false);
        }

        private float NextRandomRangeRatio() {
            // Pre-increment wraps 500 back to 0, so indices run 1 to 499, then 0, then 1 again.
            randomRangeIndex++;
            if (randomRangeIndex == randomRangeRatios.Length) {
                randomRangeIndex = 0;
            }

            return randomRangeRatios[randomRangeIndex];
        }

        public override QuestParameter GetProgressParameterType() {
            return QuestParameter.Hitpoints;
        }

        public override QuestParameter GetEffectParameterType() {
            return QuestParameter.Attack;
        }

        public override QuestParameter GetRechargeParameterType() {
            return QuestParameter.Recharge;
        }

    }

}
