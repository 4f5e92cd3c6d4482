/*
 * Quest rules for battle quests. Gold, effect, level cost, total progress and experience all use
 * one growth curve, scaled by the matching battle prestige multiplier except for cost. A
 * guildian's progress comes from its best attack-type ability, or its total attack when none
 * applies, times a critical scale when a critical ability procs. Damage to a guildian varies by a
 * ratio read in turn from a ring of 500 values drawn once in the constructor.
 */
using System;
using Inventory.Guildians;
using World.Zones.Guildians;

namespace World.Zones.Quests.QuestTypeData {

    [Serializable]
    public class BattleQuestTypeData : QuestTypeDataBase {

        private const int NUM_RANGES = 500;
        private const float RANGE_SCALE = 0.01f;

        private int randomRangeIndex;
        /// <summary>
        /// Filled once in the constructor and reused in a cycle, so the damage variance repeats
        /// every 500 hits.
        /// </summary>
        private float[] randomRangeRatios = new float[NUM_RANGES];

        public BattleQuestTypeData(float damageRangeRatio) {
            for (int i = 0; i < randomRangeRatios.Length; i++) {
                // Each ratio falls in [-damageRangeRatio, damageRangeRatio], since Unity's float
                // Random.Range includes both ends.
                randomRangeRatios[i] = UnityEngine.Random.Range(-damageRangeRatio, damageRangeRatio);
            }
        }

        public override QuestType QuestType {
            get { return QuestType.Battle; }
        }

        public override double GetCurrencyOutput(int level, double baseCurrencyOutput, double preInfinityGrowthRate, float infinityConstant,
            Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            // The curve is base + level × rate / 100 + level^(level × constant / 100) - 1. With
            // base 100, rate 50, constant 1 and level 10 this gives 100 + 5 + 10^0.1 - 1 ≈ 105.26.
            // At level 0, Math.Pow(0, 0) is 1, so the result equals the base.
            double output = baseCurrencyOutput + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, level * infinityConstant * RANGE_SCALE) - 1;
            return output * zonePrestigeMultipliersSet.BattleGoldMultiplier;
        }

        public override double GetEffectAmount(int level, double baseEffectAmount, double preInfinityGrowthRate, float infinityConstant,
            Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            double output = baseEffectAmount + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, level * infinityConstant * RANGE_SCALE) - 1;
            return output * zonePrestigeMultipliersSet.BattleStatsMultiplier;
        }

        public override double GetNextLevelCost(int level, double baseNextLevelCost, double preInfinityGrowthRate, float infinityConstant,
            Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            // Same curve as the others, but with no prestige multiplier applied.
            double output = baseNextLevelCost + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, level * infinityConstant * RANGE_SCALE) - 1;// not affected by buff potions
            return output;
        }

        public override int GetRechargeTurns(int level, float decreaseRate, int questBaseRechargeTurns, int lowerLimit) {
            int baseRechargeTurns = questBaseRechargeTurns;
            // The cast truncates: base 10, level 7 and rate 0.5 give 6.5, so 6; a lowerLimit of 8
            // would return 8.
            int calcRechargeTurns = (int)(baseRechargeTurns - level * decreaseRate);
            return calcRechargeTurns >= lowerLimit ? calcRechargeTurns : lowerLimit;
        }

        public override double GetTotalProgress(int level, double baseTotalProgress, double preInfinityGrowthRate, float infinityConstant,
            Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            double output = baseTotalProgress + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, level * infinityConstant * RANGE_SCALE) - 1;
            return output * zonePrestigeMultipliersSet.BattleStatsMultiplier;
        }

        public override double GetExperienceGained(int level, double baseExperienceGained, double preInfinityGrowthRate,
            float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            var output = baseExperienceGained + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, level * infinityConstant * RANGE_SCALE) - 1;
            return output * zonePrestigeMultipliersSet.BattleXpMultiplier;
        }

        public override double GetProgressFromGuildian(GuildianZoneModel guildianZoneModel, ref int criticalProcCount, ref int radarProcCount) {
            var activeAbilities = guildianZoneModel.GuildianItemModel.GetActiveAbilities();
            // -1 means no attack ability has been seen yet; a best amount of 0 or less also falls
            // back to total attack.
            double attack = -1;
            double attackLevelScale = 1;

            if (!guildianZoneModel.GuildianAbilitiesDisabled) {
                for (int i = 0; i < activeAbilities.Length; i++) {
                    GuildianAbilityType type = activeAbilities[i].GuildianAbilityType;

                    if (type == GuildianAbilityType.NonBossAttack) {
                        double leveledAmount = activeAbilities[i].BuffedAndLeveledAmount;
                        if (leveledAmount > attack) {
                            attack = leveledAmount;
                        }
                    } else if (type == GuildianAbilityType.PrestigeAttack) {
                        // Prestige attack competes with the plain attack after scaling, e.g. 30 ×
                        // 2 = 60 beats 40.
                        double leveledAmount = activeAbilities[i].BuffedAndLeveledAmount * GuildianAbilityPrestigeMultiplier;
                        if (leveledAmount > attack) {
                            attack = leveledAmount;
                        }
                    } else if (type == GuildianAbilityType.CriticalAttack && Utils.NumberUtils.GetRandomNormalizedFloat() <= activeAbilities[i].GetLeveledAmount(0)) {
                        attackLevelScale = activeAbilities[i].AmountLevelScale;
                        criticalProcCount++;
                    }
                }
            }

            // With attack 60 and a scale of 1.5 the progress is 90; radarProcCount is never
            // changed here.
            if (attack > 0) {
                return attack * attackLevelScale;
            } else {
                return guildianZoneModel.GetTotalAttack() * attackLevelScale;
            }
        }

        public override bool ApplyEffectToGuildian(double totalEffectAmount, double guildianDefense, bool allDamageDeflected,
                                                   GuildianZoneController guildianZoneController, int playerLevel) {
            if (allDamageDeflected) {
                return false;
            }

            var guildianHealth = totalEffectAmount * (1f + NextRandomRangeRatio());
            // Effect 100 and ratio -0.1 give 90; defense 30 leaves 60 damage, while defense 120
            // leaves 0.
            var guildianDamage = guildianDefense > guildianHealth ? 0 : guildianHealth - guildianDefense;
            return guildianZoneController.ApplyDamage(guildianDamage, playerLevel, false);
        }

        private float NextRandomRangeRatio() {
            // Incremented before reading, so the first call returns index 1 and index 0 is only
            // used after wrapping.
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
