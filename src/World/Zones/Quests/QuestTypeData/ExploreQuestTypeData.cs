/*
 * Quest rules for explore quests, which deal no damage. Gold, total progress and experience use
 * the shared growth curve with the explore prestige multipliers, and the level cost uses the curve
 * alone. The effect amount is always 0. A guildian's progress is its total explore value, scaled
 * when a Radar ability procs.
 */
using System;
using World.Zones.Guildians;

namespace World.Zones.Quests.QuestTypeData {

    [Serializable]
    public class ExploreQuestTypeData : QuestTypeDataBase {

        private const float RANGE_SCALE = 0.01f;

        public override QuestType QuestType {
            get { return QuestType.Explore; }
        }

        public override double GetCurrencyOutput(int level, double baseCurrencyOutput, double preInfinityGrowthRate, float infinityConstant,
            Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            // With base 50, rate 20, constant 1 and level 10 this gives 50 + 2 + 10^0.1 - 1 ≈
            // 52.26 before ExploreGoldMultiplier.
            return (baseCurrencyOutput + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, (level) * infinityConstant * RANGE_SCALE) - 1)
                    * zonePrestigeMultipliersSet.ExploreGoldMultiplier;
        }

        public override double GetEffectAmount(int level, double baseEffectAmount, double preInfinityGrowthRate, float infinityConstant,
            Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            // Explore quests have no effect amount, matching GetEffectParameterType returning
            // None.
            return 0;
        }

        public override double GetNextLevelCost(int level, double baseNextLevelCost, double preInfinityGrowthRate, float infinityConstant,
            Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            return baseNextLevelCost + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, (level) * infinityConstant * RANGE_SCALE) - 1; //not affected by buffs
        }

        public override int GetRechargeTurns(int level, float decreaseRate, int questBaseRechargeTurns, int lowerLimit) {
            int baseRechargeTurns = questBaseRechargeTurns;
            int calcRechargeTurns = (int)(baseRechargeTurns - level * decreaseRate);
            // Base 8, level 3 and rate 1 give 5, which is raised to lowerLimit if that is larger.
            return calcRechargeTurns >= lowerLimit ? calcRechargeTurns : lowerLimit;
        }

        public override double GetTotalProgress(int level, double baseTotalProgress, double preInfinityGrowthRate, float infinityConstant,
            Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            return (baseTotalProgress + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, (level) * infinityConstant * RANGE_SCALE) - 1)
                   * zonePrestigeMultipliersSet.ExploreStatsMultiplier;
        }

        public override double GetExperienceGained(int level, double baseExperienceGained, double preInfinityGrowthRate,
            float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            return (baseExperienceGained + (level) * preInfinityGrowthRate * 0.01f + Math.Pow(level, (level) * infinityConstant * RANGE_SCALE) - 1)
                   * zonePrestigeMultipliersSet.ExploreXpMultiplier;
        }

        public override double GetProgressFromGuildian(GuildianZoneModel guildianZoneModel, ref int criticalProcCount, ref int radarProcCount) {
            var activeAbilities = guildianZoneModel.GuildianItemModel.GetActiveAbilities();
            // Stays 1 unless a Radar ability procs; the last one to proc sets the scale.
            double adventureScale = 1;

            if (!guildianZoneModel.GuildianAbilitiesDisabled) {
                for (int i = 0; i < activeAbilities.Length; i++) {
                    Inventory.Guildians.GuildianAbilityType type = activeAbilities[i].GuildianAbilityType;
                    // The random draw is compared with the ability's level-0 amount. Each proc
                    // adds one to radarProcCount, and criticalProcCount is never touched.
                    if (type == Inventory.Guildians.GuildianAbilityType.Radar
                        && Utils.NumberUtils.GetRandomNormalizedFloat() <= activeAbilities[i].GetLeveledAmount(0)) {
                        adventureScale = activeAbilities[i].AmountLevelScale;
                        radarProcCount++;
                    }
                }
            }

            return guildianZoneModel.GetTotalExplore() * adventureScale;
        }

        public override bool ApplyEffectToGuildian(double totalEffectAmount, double guildianDefense, bool allDamageDeflected, GuildianZoneController guildianZoneController, int playerLevel) {
            // Always false, so applying an explore effect never ends the encounter.
            return false;
        }
        
        public override QuestParameter GetProgressParameterType() {
            return QuestParameter.Adventure;
        }

        public override QuestParameter GetEffectParameterType() {
            return QuestParameter.None;
        }

        public override QuestParameter GetRechargeParameterType() {
            return QuestParameter.Recharge;
        }

    }
}
