/*
 * Sums the active item buffs that match a BuffsQuery and applies them to a base amount. For each
 * parameter set in the query, BuffQueryController asks the player's ActiveItemBuffsCollection for
 * buffs of that target and effect type, and that call first drops expired buffs. It then filters
 * the buffs by zone and sub-type in isBuffValid and adds each remaining BuffAmount to a running
 * multiplier or additive total. BuffQueryResult carries the base, both totals and the final
 * figure, and compares them field by field.
 */
using UnityEngine;
using Inventory.Buffs;

namespace Player
{
	public struct BuffQueryResult
	{
		public double BaseAmount;
		public double Multiplier;
		public double Additive;
		public double BaseAndBuffsTotal;

		public override bool Equals(object obj)
		{
			// Equality is an exact comparison of all four doubles, so results that differ only by
			// rounding are unequal.
			return obj is BuffQueryResult && this == (BuffQueryResult)obj;
		}

		public override int GetHashCode()
		{
			return BaseAmount.GetHashCode() ^ Multiplier.GetHashCode() ^ Additive.GetHashCode() ^ BaseAndBuffsTotal.GetHashCode();
		}

		public static bool operator ==(BuffQueryResult x, BuffQueryResult y)
		{
			return x.BaseAmount == y.BaseAmount && x.Multiplier == y.Multiplier && x.Additive == y.Additive && x.BaseAndBuffsTotal == y.BaseAndBuffsTotal;
		}

		public static bool operator !=(BuffQueryResult x, BuffQueryResult y)
		{
			return !(x == y);
		}
	}

	public class BuffQueryController
	{
		private PlayerModel playerModel;

		public BuffQueryController(PlayerModel playerModel)
		{
			this.playerModel = playerModel;
		}

		public BuffQueryResult GetBonusAmountFromAllBuffs(double baseAmmount, BuffsQuery buffsQuery)
		{
			// Starts at 0, not 1, so with no multiplier buffs the reported Multiplier is 0.
			double buffsTotalMultiplier = 0;
			double buffsTotalAdditive = 0;

			int numBuffSpecifics = buffsQuery.Count();
			// A buff that matches more than one parameter of the query is counted once for each.
			for(int i = 0; i < numBuffSpecifics; i++)
			{
				BuffSpecificParameters bsp = buffsQuery.GetParameter(i);
				getBuffApplicationAmounts(bsp, buffsQuery.TargetZoneID, ref buffsTotalMultiplier, ref buffsTotalAdditive);
			}

			BuffQueryResult result = new BuffQueryResult
			{
				BaseAmount = baseAmmount,
				BaseAndBuffsTotal = baseAmmount + buffsTotalAdditive,
				Multiplier = buffsTotalMultiplier,
				Additive = buffsTotalAdditive,
			};

			// Example: base 100, additive buffs totalling 20, and multiplier buffs of 0.5 and 1.0
			// give a multiplier of 1.5 and a total of (100 + 20) * 1.5 = 180. Multipliers summing
			// to 0.8 would leave the total at 120.
			if(buffsTotalMultiplier > 1) // if multiplier is <= 1, additive + base amount is returned as-is (multiplier = 1 means basically no change)
			{
				result.BaseAndBuffsTotal *= buffsTotalMultiplier;
			}

			return result;
		}

		private void getBuffApplicationAmounts(BuffSpecificParameters buffSpecificParameters, string targetZoneID, ref double buffsTotalMultiplier, ref double buffsTotalAdditive)
		{
			System.Collections.Generic.List<BuffModel> buffModels = this.playerModel.ActiveItemBuffsCollection.GetBuffModelsByTargetThenEffect(buffSpecificParameters.BuffTargetType, buffSpecificParameters.BuffEffectType);
            for (int i = 0; i < buffModels.Count; i++)
			{
				BuffModel buffModel = buffModels[i];

				// Check targetting options are honored
				if(isBuffValid(buffSpecificParameters, targetZoneID, buffModel))
				{
					if(buffModel.BuffApplicationType == BuffApplicationType.Multiplier)
					{
                        // Multiplier amounts are added, not compounded, so two 1.5 buffs give 3.0.
                        // Application types other than Multiplier and Additive contribute nothing.
                        buffsTotalMultiplier += buffModel.BuffAmount;
					}
					else if(buffModel.BuffApplicationType == BuffApplicationType.Additive)
					{
						buffsTotalAdditive += buffModel.BuffAmount;
					}
				}
			}
		}

		private bool isBuffValid(BuffSpecificParameters buffSpecificParameters, string targetZoneID, BuffModel buffModel)
		{
			// Check zone targets
			if(!string.IsNullOrEmpty(targetZoneID) && buffModel.TargetZoneIDs != null && buffModel.TargetZoneIDs.Length > 0 && System.Array.IndexOf(buffModel.TargetZoneIDs, targetZoneID) == -1)
			{
				return false;
			}

			BuffTargetType btt = buffSpecificParameters.BuffTargetType;
			BuffEffectType bet = buffSpecificParameters.BuffEffectType;

			// Check Guildian Buffs
			if(btt == BuffTargetType.GuildianType)
			{
				Inventory.Guildians.GuildianType gt = buffSpecificParameters.BuffGuildianType;

				// The All default set by the shorter constructors is compared with == like any
				// other value. It therefore matches only buffs whose sub-type is also All.
				return  (buffModel.BuffTargetType == BuffTargetType.GuildianType && buffModel.BuffTargetSubType.GetSubTypeValue<Inventory.Guildians.GuildianType>() == gt && buffModel.BuffEffectType == bet);
			}
			// Check quest type
			else if(btt == BuffTargetType.QuestType)
			{
				World.Zones.Quests.QuestType qt = buffSpecificParameters.BuffQuestType;
				return (buffModel.BuffTargetType == BuffTargetType.QuestType && buffModel.BuffTargetSubType.GetSubTypeValue<World.Zones.Quests.QuestType>() == qt);
			}
			// Check node
			else if(btt == BuffTargetType.Node)
			{
				Unlocks.ConditionSubType conditionSubType = buffSpecificParameters.ConditionSubType;
				// Requires a non-null ConditionSubType, and both its RawVal and the buff's must
				// parse as integers; otherwise this throws.
				return (buffModel.BuffTargetType == BuffTargetType.Node && int.Parse(buffModel.BuffTargetSubType.RawVal) == int.Parse(conditionSubType.RawVal));
			}
			
			// Any other target type accepts every buff already matched on target and effect type.
			return true;
		}
	}
	

	/// <summary>
	/// One condition of a BuffsQuery. Constructors that take no guildian, quest or condition value
	/// fill in All, All and null.
	/// </summary>
	public class BuffSpecificParameters
	{
		public BuffTargetType BuffTargetType;
		public BuffEffectType BuffEffectType;
		public Inventory.Guildians.GuildianType BuffGuildianType;
		public World.Zones.Quests.QuestType BuffQuestType;
		public Unlocks.ConditionSubType ConditionSubType;

		public BuffSpecificParameters(BuffTargetType btt, BuffEffectType bet, Inventory.Guildians.GuildianType gt, World.Zones.Quests.QuestType qt, Unlocks.ConditionSubType cst)
		{
			BuffTargetType = btt;
			BuffEffectType = bet;
			BuffGuildianType = gt;
			BuffQuestType = qt;
			ConditionSubType = cst;
		}

		public BuffSpecificParameters(BuffTargetType btt, BuffEffectType bet, Inventory.Guildians.GuildianType gt)
		{
			BuffTargetType = btt;
			BuffEffectType = bet;
			BuffGuildianType = gt;
			BuffQuestType = World.Zones.Quests.QuestType.All;
			ConditionSubType = null;
		}

		public BuffSpecificParameters(BuffTargetType btt, BuffEffectType bet, World.Zones.Quests.QuestType qt)
		{
			BuffTargetType = btt;
			BuffEffectType = bet;
			BuffQuestType = qt;
			BuffGuildianType = Inventory.Guildians.GuildianType.All;
			ConditionSubType = null;
		}

		public BuffSpecificParameters(BuffTargetType btt, BuffEffectType bet, Unlocks.ConditionSubType cst)
		{
			BuffTargetType = btt;
			BuffEffectType = bet;
			ConditionSubType = cst;
			BuffGuildianType = Inventory.Guildians.GuildianType.All;
			BuffQuestType = World.Zones.Quests.QuestType.All;
		}

		public BuffSpecificParameters(BuffTargetType btt, BuffEffectType bet)
		{
			BuffTargetType = btt;
			BuffEffectType = bet;
			ConditionSubType = null;
			BuffGuildianType = Inventory.Guildians.GuildianType.All;
			BuffQuestType = World.Zones.Quests.QuestType.All;
		}
	}
			
}
