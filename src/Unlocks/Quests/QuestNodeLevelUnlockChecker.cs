/*
 * Unlocks conditions of the QuestNodeLevel type whenever a quest node's level changes. Listeners
 * sit on each quest node model in active zones and in zones activated later. Each change runs a
 * scan that tests the new level against the condition's threshold and its zone and node ids, then
 * passes all matches at once to the base class. ForceUnlocksCheck runs the same scan for every
 * node at its current level, which catches conditions that were already met when they were
 * registered.
 */
using System;
using System.Collections.Generic;
using World;
using World.Zones;
using World.Zones.Quests;
using World.Zones.Guildians;

namespace Unlocks.Quests
{
	public class QuestNodeLevelUnlockChecker : UnlockCheckerBase
	{
		private WorldController worldController;


		public QuestNodeLevelUnlockChecker() : base (UnlockType.QuestNodeLevel)
		{
			worldController = DIFramework.AppContext.Container.GetRegisteredInstance<WorldController>();

			for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
			{
				addQuestNodeListenersForZone(worldController.ActiveZoneControllers[i]);
			}
			worldController.ZoneActivated += (zoneController) => addQuestNodeListenersForZone(zoneController);
		}

		private void addQuestNodeListenersForZone(ZoneController zoneController)
		{
			for (int j = 0; j < zoneController.AllQuestNodeControllersInZone.Count; j++)
			{
				// The handler subscribes to the model rather than the controller and receives the
				// level the node has just reached.
				zoneController.AllQuestNodeControllersInZone[j].QuestNodeModel.QuestLevelChanged += (questNodeModel, newNodeQuestLevel) => checkUnlocks(questNodeModel, newNodeQuestLevel);
			}
		}

		private void checkUnlocks(QuestNodeModel questNodeModel, int newNodeQuestLevel)
		{
			List<UnlockCondition> nowUnlockedUnlockConditions = null;

			for (int i = 0; i < unlockConditions.Count; i++)
			{
				UnlockCondition unlockCondition = unlockConditions[i];
				if (unlockCondition.IsUnlocked)
				{
					continue;
				}
				//UnlockAmount should be defined.  It represents the minimum QuestNodeLevel AFTER it is completed.  For example, a value of 1 means quest needs to be complete once...
				int zeroBasedNeededQuestLevel = (int)unlockCondition.UnlockAmount - 1;
				// Example: an amount of 5 needs a newNodeQuestLevel of at least 4, so a change to
				// level 3 leaves the condition registered.
				if (newNodeQuestLevel < zeroBasedNeededQuestLevel)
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
				// The list is created lazily, so a change that matches nothing allocates nothing.
				// Removal waits until the loop ends because the base class shrinks
				// unlockConditions.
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
            for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
            {
                ZoneController zoneController = worldController.ActiveZoneControllers[i];
                for (int j = 0; j < zoneController.AllQuestNodeControllersInZone.Count; j++)
                {
					QuestNodeModel questNodeModel = zoneController.AllQuestNodeControllersInZone[j].QuestNodeModel;
                    // Nodes with no current quest have no level to test and are skipped.
                    if (questNodeModel.CurrentQuestModel != null)
                    {
                        checkUnlocks(questNodeModel, questNodeModel.CurrentQuestModel.Level);
                    }
                }
            }
		}
	}
}
