/*
 * Base for the per-type quest rules. Each subclass supplies the level-scaled formulas for gold,
 * effect, cost, recharge, progress and experience. Each also computes a guildian's progress,
 * applies the effect to a guildian, and names the parameters it uses for progress, effect and
 * recharge. The currency, loot drop and experience parameters and the loot drop formula are shared
 * here.
 */
using World.Zones.Guildians;

namespace World.Zones.Quests.QuestTypeData {
    public abstract class QuestTypeDataBase {

        /// <summary>
        /// Multiplies PrestigeAttack amounts in the battle and boss progress calculations; the
        /// default of 1 leaves them unchanged.
        /// </summary>
        public float GuildianAbilityPrestigeMultiplier = 1;

        public abstract QuestType QuestType { get; }

        public abstract double GetCurrencyOutput(int level, double baseCurrencyOutput, double preInfinityGrowthRate, float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet);

        public abstract double GetEffectAmount(int level, double baseEffectAmount, double preInfinityGrowthRate, float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet);

        public abstract double GetNextLevelCost(int level, double baseNextLevelCost, double preInfinityGrowthRate, float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet);

        public abstract int GetRechargeTurns(int level, float decreaseRate, int questBaseRechargeTurns, int lowerLimit);

        public abstract double GetTotalProgress(int level, double baseTotalProgress, double preInfinityGrowthRate, float infinityConstant, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet);

        public abstract double GetExperienceGained(int level, double baseExperienceGained, double preInfinityGrowthRate, float infinityConstant,
            Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet);

        /// <summary>
        /// Implementations add one to the counters for each proc, so passing the same counters for
        /// several guildians accumulates a total.
        /// </summary>
        public abstract double GetProgressFromGuildian(GuildianZoneModel guildianZoneModel, ref int criticalProcCount, ref int radarProcCount);

        /// <returns>True if we should end the current encounter.</returns>
        public abstract bool ApplyEffectToGuildian(double totalEffectAmount, double guildianDefense, bool allDamageDeflected, GuildianZoneController guildianZoneController, int playerLevel);

        public QuestParameter GetCurrencyParameterType() {
            return QuestParameter.CurrencyOutput;
        }

        public QuestParameter GetLootDropParameterType() {
            return QuestParameter.LootDrop;
        }

        public QuestParameter GetExperienceParameterType() {
            return QuestParameter.Experience;
        }

        public abstract QuestParameter GetProgressParameterType();
        public abstract QuestParameter GetEffectParameterType();
        public abstract QuestParameter GetRechargeParameterType();

        public float GetLootDropPercentage(int level, float yIntersect, float slope) {
            // Linear and unclamped: level 20, slope 0.5 and yIntersect 5 give 15, and a negative
            // slope can make the result negative.
            return level * slope + yIntersect;
        }

    }

}
