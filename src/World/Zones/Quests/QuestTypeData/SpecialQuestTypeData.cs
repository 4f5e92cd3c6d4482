/*
 * A quest-type strategy for special quests whose scaling hooks are all neutral. Every currency,
 * effect, progress, experience and recharge formula yields 0, the next-level cost is the base
 * value unchanged, and guildians neither add progress nor take an effect. Only the parameter
 * mapping carries data: progress maps to Adventure, recharge maps to Recharge, and there is no
 * effect parameter.
 */
using System;
using Prestige;
using UnityEngine;
using World.Zones.Guildians;

namespace World.Zones.Quests.QuestTypeData
{
	[Serializable]
	public class SpecialQuestTypeData : QuestTypeDataBase
	{
		private const float RANGE_SCALE = 0.01f;
		
		public override QuestType QuestType
		{
			get { return QuestType.Special; }
		}

		public override double GetCurrencyOutput(int level, double baseCurrencyOutput, double preInfinityGrowthRate,
		                                         float infinityConstant, PrestigeMultipliersSet zonePrestigeMultipliersSet)
		{
			return 0;
		}

		public override double GetEffectAmount(int level, double baseEffectAmount, double preInfinityGrowthRate,
		                                       float infinityConstant, PrestigeMultipliersSet zonePrestigeMultipliersSet)
		{
			return 0;
		}

		public override double GetNextLevelCost(int level, double baseNextLevelCost, double preInfinityGrowthRate,
		                                        float infinityConstant, PrestigeMultipliersSet zonePrestigeMultipliersSet)
		{
			// The base cost is returned as-is, so level and growth inputs never scale it. For
			// example, a base of 500 costs 500 at level 1 and at level 40.
			return baseNextLevelCost;
		}

		public override int GetRechargeTurns(int level, float decreaseRate, int questBaseRechargeTurns, int lowerLimit)
		{
			return 0;
		}

		public override double GetTotalProgress(int level, double baseTotalProgress, double preInfinityGrowthRate,
		                                        float infinityConstant, PrestigeMultipliersSet zonePrestigeMultipliersSet)
		{
			return 0;
		}

		public override double GetExperienceGained(int level, double baseExperienceGained, double preInfinityGrowthRate,
		                                           float infinityConstant, PrestigeMultipliersSet zonePrestigeMultipliersSet)
		{
			return 0;
		}

		/// <summary>
		/// criticalProc and radarProc are left unchanged, so callers read back whatever values they
		/// passed in.
		/// </summary>
		public override double GetProgressFromGuildian(GuildianZoneModel guildianZoneModel, ref int criticalProc, ref int radarProc)
		{
			return 0;
		}

		public override bool ApplyEffectToGuildian(double totalEffectAmount, double guildianDefense, bool allDamageDeflected, 
		                                           GuildianZoneController guildianZoneController, int playerLevel)
		{
			return false;
		}

		public override QuestParameter GetProgressParameterType()
		{
			return QuestParameter.Adventure;
		}

		public override QuestParameter GetEffectParameterType()
		{
			return QuestParameter.None;
		}

		public override QuestParameter GetRechargeParameterType()
		{
			return QuestParameter.Recharge;
		}
	}
}
