/*
 * Turns a zone model into a running ZoneController with its cities, guildhalls and quest nodes,
 * then hands both to the completion callback. All guildhalls and quest nodes get the Normal
 * difficulty multipliers, and every controller shares the zone's TurnDispatcher. Quest nodes are
 * keyed by zone-based index, so a node listed in several cities gets one controller. After all
 * cities are built, nodes are sorted, every quest is reset to level 0 and gilding data is loaded
 * before the callback runs.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using UnityEngine;
using World.Zones;
using World.Zones.Cities;
using World.Zones.Guildhalls;
using World.Zones.Quests;
using Prestige;

namespace World.Commands
{
	public class BuildZoneCMD
	{
		private ZoneModel zoneModel;
		private Action<ZoneModel, ZoneController> onCompleteHandler;

		public BuildZoneCMD(ZoneModel zoneModel, Action<ZoneModel, ZoneController> onCompleteHandler)
		{
			this.zoneModel = zoneModel;
			this.onCompleteHandler = onCompleteHandler;
		}

		public void Execute()
		{
			// Normal difficulty is used for this build whatever difficulty the zone last had.
			PrestigeMultipliersSet prestigeDifficultyMultipliersSet = zoneModel.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(PrestigeDifficultyType.Normal);

			ZoneController zoneController = new ZoneController(zoneModel);

			Dictionary<int, QuestNodeController> questNodeControllerDictionary = new Dictionary<int, QuestNodeController>();

			for (int i = 0; i < zoneModel.CityModels.Length; i++)
			{
				CityModel cityModel = zoneModel.CityModels[i];
                cityModel.ParentZoneID = zoneModel.ID;
				CityController cityController = new CityController(zoneModel.CityModels[i]);

				for (int j = 0; j < cityModel.GuildhallModels.Length; j++)
				{
					cityModel.GuildhallModels[j].Initialize(prestigeDifficultyMultipliersSet);
					GuildhallController guildhallController = new GuildhallController(cityModel.GuildhallModels[j], zoneController.TurnDispatcher);
					cityController.AddGuildhallController(guildhallController);
				}

				List<QuestModel> validQuestModels = new List<QuestModel>();

				for (int j = 0; j < cityModel.QuestNodeModels.Length; j++)
				{
					// One list is reused for every node. ToArray below copies it, so clearing it
					// does not affect earlier nodes.
					validQuestModels.Clear();
					for (int k = 0; k < cityModel.QuestNodeModels[j].AvailableQuestModels.Length; k++)
					{
						if (cityModel.QuestNodeModels[j].AvailableQuestModels[k] == null)
						{
							Debug.LogError("QuestNode " + cityModel.QuestNodeModels[j].ZoneBasedIndex + " in zone " + zoneController.ZoneModel.zoneTitle + " has null available quest!");
						}
						else
						{
							validQuestModels.Add(cityModel.QuestNodeModels[j].AvailableQuestModels[k]);
						}
					}
					// Null entries are dropped from the model itself, so later code such as the
					// level reset below never meets them.
					cityModel.QuestNodeModels[j].AvailableQuestModels = validQuestModels.ToArray();
					if (cityModel.QuestNodeModels[j].AvailableQuestModels.Length == 0)
					{
						Debug.LogError("QuestNode " + cityModel.QuestNodeModels[j].ZoneBasedIndex + " in zone " + zoneController.ZoneModel.zoneTitle + " has 0 available quests!");
					}

					QuestNodeController questNodeController = null;
					// The first city to list an index creates and registers the controller. Later
					// cities reference the same one, so the zone holds it once while each city
					// still lists it.
					if (questNodeControllerDictionary.ContainsKey(cityModel.QuestNodeModels[j].ZoneBasedIndex))
					{
						questNodeController = questNodeControllerDictionary[cityModel.QuestNodeModels[j].ZoneBasedIndex];

						//Special cases where a city node is actually a duplicate of a "main" node.  (Used to represent quests in multiple cities...)
					}
					else
					{
                        questNodeController = new QuestNodeController(cityModel.QuestNodeModels[j], zoneController.TurnDispatcher, zoneModel.IsEventZone);
						questNodeControllerDictionary.Add(questNodeController.QuestNodeModel.ZoneBasedIndex, questNodeController);
                        questNodeController.QuestNodeModel.ParentZoneID = zoneModel.ID;
						cityModel.QuestNodeModels[j].ZonePrestigeMultipliersSet = prestigeDifficultyMultipliersSet;
						zoneModel.AddQuestNodeModel(questNodeController.QuestNodeModel);
						zoneController.AddQuestNodeController(questNodeController);
					}
					cityController.AddQuestNodeController(questNodeController);
				}
				zoneController.CityControllers.Add(cityController);
			}

			//ensure all quest node controllers are ordered based on their zone-based index
			zoneController.OrderQuestNodeControllers();

			//ensure all quest models belonging to the zone have the prestigeMultipliersSet
			for (int i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; i++)
			{
				QuestNodeModel questNodeModel = zoneModel.AllQuestNodeModelsInZone[i];
				for (int j = 0; j < questNodeModel.AvailableQuestModels.Length; j++)
				{
					// Every available quest, not only the current one, starts at level 0 with the
					// node's multipliers.
					questNodeModel.AvailableQuestModels[j].SetLevelAndPrestigeMultipliersSet(0, questNodeModel.ZonePrestigeMultipliersSet);
				}
			}

            LoadZoneGildingDataSCMD.Execute(zoneModel);

			onCompleteHandler.Invoke(zoneModel, zoneController);
		}
	}
}
