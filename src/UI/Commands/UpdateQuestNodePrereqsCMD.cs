/*
 * Re-checks a zone's locked quest nodes after one node's quest changes. Each locked node's unmet
 * prerequisites that point at the changed node become met when that node's quest level reaches
 * their minimum. A node whose prerequisites are then all met is unlocked and reported to
 * analytics.
 */
using DIFramework;
using GuildQuestAnalytics;
using UnityEngine;
using World.Zones;
using World.Zones.Quests;

namespace UI.Commands
{
	public class UpdateQuestNodePrereqsCMD
	{
		private AnalyticsController analyticsController;
		private ZoneController currentZoneController;
		private QuestNodeModel updatedQuestNodeModel;

		public UpdateQuestNodePrereqsCMD(ZoneController currentZoneController, QuestNodeModel updatedQuestNodeModel)
		{
			this.analyticsController = AppContext.Container.GetRegisteredInstance<AnalyticsController>();
			this.currentZoneController = currentZoneController;
			this.updatedQuestNodeModel = updatedQuestNodeModel;
		}

		public void Execute()
		{
			// Without a current quest there is no level to compare, so no prerequisite is touched.
			if (updatedQuestNodeModel.CurrentQuestModel == null)
				return;

			for (int i = 0; i < currentZoneController.AllQuestNodeControllersInZone.Count; i++)
			{
				QuestNodeModel currentQuestNodeModel = currentZoneController.AllQuestNodeControllersInZone[i].QuestNodeModel;

				if (currentQuestNodeModel.Unlocked == false)
				{
					bool updatedQuestNodeModelUnlocked = true;

					for (int j = 0; j < currentQuestNodeModel.QuestNodePrereqModels.Length; j++)
					{
						// The prerequisite is a struct taken by ref, so setting requirmentMet
						// writes into the array itself rather than into a copy.
						ref QuestNodePrereqModel questNodePreqModel = ref currentQuestNodeModel.QuestNodePrereqModels[j];

						if (questNodePreqModel.requirmentMet == false && questNodePreqModel.QuestNodeZoneBasedIndex == updatedQuestNodeModel.ZoneBasedIndex)
						{
							// A prerequisite with ZeroBasedMinLevel 2 is met once the changed
							// node's quest reaches Level 2 or more. Once met, it is never
							// re-tested.
							if (questNodePreqModel.ZeroBasedMinLevel <= updatedQuestNodeModel.CurrentQuestModel.Level)
								questNodePreqModel.requirmentMet = true;
						}

						// A node with an empty prerequisite array keeps true here and is unlocked
						// on the first run.
						updatedQuestNodeModelUnlocked &= questNodePreqModel.requirmentMet;
					}

					currentQuestNodeModel.Unlocked = updatedQuestNodeModelUnlocked;

					if (updatedQuestNodeModelUnlocked)
					{
						AnalyticEvent questNodeUnlockedEvent = new AnalyticEvent("QuestUnlocked");

						questNodeUnlockedEvent.AddInformation("ZoneIndex", currentQuestNodeModel.ParentZoneIndex);
						questNodeUnlockedEvent.AddInformation("NodeIndex", currentQuestNodeModel.ZoneBasedIndex);

						analyticsController.SendMessage(questNodeUnlockedEvent);
					}
				}
			}
		}
	}
}
