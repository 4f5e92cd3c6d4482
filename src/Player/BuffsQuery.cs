/*
 * Collects the conditions for a buff lookup: an optional target zone ID and an ordered list of
 * BuffSpecificParameters. Each public AddCondition overload wraps its arguments in the matching
 * BuffSpecificParameters constructor. BuffQueryController reads them back by index through Count
 * and GetParameter.
 */
using System.Collections.Generic;
using Inventory.Buffs;

namespace Player
{
	public class BuffsQuery
	{
		/// <summary>
		/// Null or empty turns off zone filtering in BuffQueryController.isBuffValid.
		/// </summary>
		public string TargetZoneID;
		private List<BuffSpecificParameters> buffSpecificsList;

		public BuffsQuery()
		{
			this.buffSpecificsList = new List<BuffSpecificParameters>();
		}

		public BuffsQuery(string targetZonID) : this()
		{
			this.TargetZoneID = targetZonID;
		}

		public void AddCondition(BuffTargetType buffTargetType, BuffEffectType buffEffectType, Inventory.Guildians.GuildianType buffGuildianType, World.Zones.Quests.QuestType buffQuestType, Unlocks.ConditionSubType conditionSubType)
		{
			this.AddCondition(new BuffSpecificParameters(buffTargetType, buffEffectType, buffGuildianType, buffQuestType, conditionSubType));
		}

		public void AddCondition(BuffTargetType buffTargetType, BuffEffectType buffEffectType)
		{
			this.AddCondition(new BuffSpecificParameters(buffTargetType, buffEffectType));
		}
					
		public void AddCondition(BuffTargetType buffTargetType, BuffEffectType buffEffectType, Inventory.Guildians.GuildianType buffGuildianType)
		{
			this.AddCondition(new BuffSpecificParameters(buffTargetType, buffEffectType, buffGuildianType));
		}

		public void AddCondition(BuffTargetType buffTargetType, BuffEffectType buffEffectType, World.Zones.Quests.QuestType buffQuestType)
		{
			this.AddCondition(new BuffSpecificParameters(buffTargetType, buffEffectType, buffQuestType));
		}

		public void AddCondition(BuffTargetType buffTargetType, BuffEffectType buffEffectType, Unlocks.ConditionSubType conditionSubType)
		{
			this.AddCondition(new BuffSpecificParameters(buffTargetType, buffEffectType, conditionSubType));
		}

		private void AddCondition(BuffSpecificParameters bsp)
		{
			// Duplicates are kept and each copy is evaluated separately, so matching buffs are
			// counted once per copy.
			this.buffSpecificsList.Add(bsp);
		}

		public BuffSpecificParameters GetParameter(int i)
		{
			// The index must be in 0..Count()-1, or the list throws ArgumentOutOfRangeException.
			return this.buffSpecificsList[i];
		}

		public int Count()
		{
			return this.buffSpecificsList.Count;
		}
	}
}
