/*
 * Re-evaluates prerequisites for every quest node after a load. Execute walks every active zone
 * controller and runs a new UpdateQuestNodePrereqsCMD for each node in
 * AllQuestNodeControllersInZone, in zone order and then node order.
 */
using UnityEngine;
using DIFramework;
using Player;
using UI.Commands;
using World;
using World.Zones;
using World.Zones.Quests;

namespace SaveGame.Commands
{
	public class UpdateQuestPreRequsFromSaveCMD
	{
		private WorldController worldController;

		public UpdateQuestPreRequsFromSaveCMD()
		{
			worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
		}

		public void Execute()
		{
			for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
			{
				ZoneController zoneController = worldController.ActiveZoneControllers[i];

				for (int j = 0; j < zoneController.AllQuestNodeControllersInZone.Count; j++)
				{
					QuestNodeController nodeController = zoneController.AllQuestNodeControllersInZone[j];
					new UpdateQuestNodePrereqsCMD(zoneController, nodeController.QuestNodeModel).Execute();
				}
			}
		}
	}
	
	
}
