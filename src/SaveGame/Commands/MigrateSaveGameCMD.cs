using Prestige;
using UnityEngine;
using World;
using World.Zones;

namespace SaveGame.Commands
{
	public class MigrateSaveGameCMD
	{
		private WorldController worldController;
		private SaveGameData saveGameData;
			
		public MigrateSaveGameCMD(SaveGameData saveGameData)
		{
			this.saveGameData = saveGameData;
			worldController = DIFramework.AppContext.Container.GetRegisteredInstance<WorldController>();
		}

		public void Execute()
		{
			// Saves of version 2 or older get Normal difficulty multipliers and any running
			// recharge marked complete.
			if(saveGameData.Version <= 2)
			{
				for (int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
				{
					ZoneController zoneController = worldController.ActiveZoneControllers[i];

					// The zones default to normal, but need to store the multipliers
					zoneController.ZoneModel.PrestigeDifficultyType = PrestigeDifficultyType.Normal;

					for (int j = 0; j < zoneController.AllQuestNodeControllersInZone.Count; j++)
					{
						// Update the quests to use the normal multipliers the recharge turns are current						
						World.Zones.Quests.QuestNodeController nodeController = zoneController.AllQuestNodeControllersInZone[j];
						World.Zones.Quests.QuestModel questModel = nodeController.QuestNodeModel.CurrentQuestModel;
						
						if (questModel != null)
						{
							// The saved level is kept while the multipliers are swapped for the
							// Normal set.
							questModel.SetLevelAndPrestigeMultipliersSet(questModel.Level, zoneController.ZoneModel.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(PrestigeDifficultyType.Normal));
							
							if (questModel.IsRecharging)
							{
								// Set rechargedTurnsElapsed as full because that equals the rechargeTurns variable in old saves
								questModel.SetRechargeTurnsElapsed(questModel.RechargeTurns);
							}
						}
					}
				}
			}
		}
	}

}
