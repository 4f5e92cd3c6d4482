/*
 * Unlocks conditions of the QuestCompleted type when a quest node finishes a quest. Every quest
 * node controller in each active zone, and in each zone activated later, is hooked to a handler.
 * That handler scans the registered conditions and keeps those whose level, zone and node match
 * the completing node. The matches go together to the base class, which marks, removes and
 * announces them.
 */
using System;
using System.Collections.Generic;
using World;
using World.Zones;
using World.Zones.Quests;
using World.Zones.Guildians;

namespace Unlocks.Quests
{
	public class QuestNodeCompleteUnlockChecker : UnlockCheckerBase
	{
		private WorldController worldController;


		public QuestNodeCompleteUnlockChecker() : base (UnlockType.QuestCompleted)
		{
			worldController = DIFramework.AppContext.Container.GetRegisteredInstance<WorldController>();

			for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
			{
               addQuestNodeListenersForZone(worldController.ActiveZoneControllers[i]);
			}
			// Zones activated after construction get the same listeners, so conditions can match
			// nodes in zones that were not active yet.
			worldController.ZoneActivated += (zoneController) => addQuestNodeListenersForZone(zoneController);
		}

        private void addQuestNodeListenersForZone(ZoneController zoneController)
        {
			for (int j = 0; j < zoneController.AllQuestNodeControllersInZone.Count; j++)
			{
				zoneController.AllQuestNodeControllersInZone[j].QuestCompleted += (questNodeController, guildians, numGuildiansRegistered, isDestroyed) => checkUnlocks(questNodeController, guildians, numGuildiansRegistered, isDestroyed);
			}
		}

		private void checkUnlocks(QuestNodeController questNodeController, GuildianZoneController[] guildians, int numGuildiansRegistered, bool isDestroyed)
		{
			// A completion reported as destroyed unlocks nothing.
			if (isDestroyed)
			{
				return;
			}

			List<UnlockCondition> nowUnlockedUnlockConditions = null;

			for (int i = 0; i < unlockConditions.Count; i++)
			{
				UnlockCondition unlockCondition = unlockConditions[i];
				if (unlockCondition.IsUnlocked)
				{
					continue;
				}
				//UnlockAmount should be defined.  It represents the minimum QuestNodeLevel AFTER it is completed.  For example, a value of 1 means quest needs to be complete once...
				QuestNodeModel questNodeModel = questNodeController.QuestNodeModel; 
				// The amount counts completions while the level is zero-based. An amount of 3
				// passes once the current quest reaches level 2, and an amount of 0 or 1 passes at
				// any level.
				int zeroBasedNeededQuestLevel = (int)unlockCondition.UnlockAmount - 1;
				if (questNodeModel.CurrentQuestModel.Level < zeroBasedNeededQuestLevel)
				{
					continue;
				}
				//UnlockConditionSubTypes should contain the zone id and then the quest node id, since quest node ids are unique only per zone...
				int unlockZoneID = int.Parse(unlockCondition.UnlockConditionSubTypes[0].RawVal);
				if (questNodeModel.ParentZoneIndex != unlockZoneID)
				{
					continue;
				}
                int unlockQuestNodeID = int.Parse(unlockCondition.UnlockConditionSubTypes[1].RawVal);
                if (questNodeModel.ZoneBasedIndex != unlockQuestNodeID)
				{
					continue;
				}
				// Matches are gathered first and removed afterwards, because the base class
				// removes them from the list this loop walks. The list is only created once
				// something matches.
				if (nowUnlockedUnlockConditions == null)
				{
					nowUnlockedUnlockConditions = new List<UnlockCondition>();
				}
				nowUnlockedUnlockConditions.Add(unlockCondition);
			}

			if (nowUnlockedUnlockConditions != null)
			{
				unregisterAndDispatchCompletedUnlocks(nowUnlockedUnlockConditions);
			}
		}

		public override void ForceUnlocksCheck()
		{

		}
	}
}
