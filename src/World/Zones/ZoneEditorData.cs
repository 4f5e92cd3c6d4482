/*
 * Editor-time builder that turns the ZoneView hierarchy of the active scene into a ZoneModel
 * stored on this ScriptableObject. SetupModelsFromCurrentScene names the model after the scene,
 * then walks cities, guildhalls and quest nodes, copying their configured values into model
 * objects. Quest nodes are keyed by zone-based index across the whole zone, so cities that list
 * the same index share one QuestNodeModel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Prestige;
using World.Zones.Cities;
using World.Zones.Guildhalls;
using World.Zones.Quests;

namespace World.Zones
{
	public class ZoneEditorData : ScriptableObject
	{
		public const string ZONE_NAME_PREFIX = "zone";
		public const string ZONE_EDITOR_DATA_PATH = "_/Scenes/zones/";
		public const string ZONE_EDITOR_DATA_FILE_SUFFIX = "_ZoneEditorData";
		public const string ZONE_EDITOR_DATA_FILE_EXTENSION = ".asset";
		
		public ZoneModel ZoneModel;

		public void SetupModelsFromCurrentScene ()
		{
			// FindObjectOfType yields a single ZoneView; if the scene has several, only this one
			// is used, and having none aborts the build.
			ZoneView zoneView = FindObjectOfType<ZoneView>();
			if (zoneView == null)
			{
				throw new Exception ("Zone Scene  must contain GameObject with ZoneView Component.");
			}

			Scene   activeScene = SceneManager.GetActiveScene();
			string sceneName    = activeScene.name;

			// The scene name becomes the zone ID. ZoneController parses that ID and requires
			// "zone" followed by a number no greater than 255, e.g. a scene named "zone4".
			zoneView.ID = sceneName;
			ZoneModel zoneModel = setupZoneModel (zoneView);
			zoneModel.ID        = sceneName;
			zoneModel.IsAutoBuilt = zoneView.IsAutoBuilt;
			zoneModel.IsEventZone = zoneView.IsEventZone;
			zoneModel.zoneTitle = zoneView.zoneTitle;
			zoneModel.EventEndYear = zoneView.EventEndYear;
			zoneModel.EventEndMonth = zoneView.EventEndMonth;
			zoneModel.EventEndDay = zoneView.EventEndDay;
			
			ZoneModel = zoneModel;
		}
	
		private ZoneModel setupZoneModel (ZoneView zoneView)
		{
			ZoneModel zoneModel = new ZoneModel();
			zoneModel.ZeroBasedListIndex = zoneView.ZeroBasedListingIndex;
			zoneModel.PrestigeMultipliersModel = zoneView.PrestigeMultipliersModel;
			
			// Shared across every city of the zone, so each zone-based index maps to a single node
			// model.
			Dictionary<int, QuestNodeModel> zoneBasedIndexToQuestNodeModel = new Dictionary<int, QuestNodeModel>(); 
			CityModel[]                     cityModels                     = new CityModel[zoneView.CityZoneViews.Length];
			for (int i = 0; i < zoneView.CityZoneViews.Length; i++)
			{
				cityModels [i] = createCityModelFromView (zoneView.CityZoneViews [i], i, zoneBasedIndexToQuestNodeModel);
			}

			zoneModel.CityModels = cityModels;
			
			return zoneModel;
		}
		
		private CityModel createCityModelFromView (CityZoneView cityZoneView, int cityIndex, 
		                                           Dictionary<int, QuestNodeModel> zoneBasedIndexToQuestNodeModel)
		{
			CityModel cityModel      = new CityModel();
			// The city's position in CityZoneViews serves as its zone-based index, so reordering
			// the views in the scene renumbers the cities.
			cityModel.ZoneBasedIndex = cityIndex;
			if (string.IsNullOrEmpty(cityZoneView.name))
			{
				throw new Exception("City GameObject in scene doesn't have a name.");
			}

			cityModel.ID = cityZoneView.name;

			GuildhallModel[] guildhallModels = new GuildhallModel[cityZoneView.GuildhallZoneViews.Length];
			for (int i = 0; i < cityZoneView.GuildhallZoneViews.Length; i++)
			{
				guildhallModels[i] = createGuildhallModel(cityZoneView.GuildhallZoneViews[i]);
			}
			cityModel.GuildhallModels = guildhallModels;

			QuestNodeModel[] questNodeModels = new QuestNodeModel[cityZoneView.QuestNodeZoneViews.Length];
			for (int i = 0; i < cityZoneView.QuestNodeZoneViews.Length; i++)
			{
                QuestNodeModel questNodeModel = null;
                // If another city already created this node, the same instance is reused and its
                // quests, index and prerequisites below are overwritten. The last city to list the
                // index decides its data.
                if (zoneBasedIndexToQuestNodeModel.ContainsKey(cityZoneView.QuestNodeZoneViews[i].ZoneBasedIndex))
                {
                    questNodeModel = zoneBasedIndexToQuestNodeModel[cityZoneView.QuestNodeZoneViews[i].ZoneBasedIndex];
                }
                else
                {
                    questNodeModel = new QuestNodeModel();
                    zoneBasedIndexToQuestNodeModel.Add(cityZoneView.QuestNodeZoneViews[i].ZoneBasedIndex, questNodeModel);
                }

				questNodeModels[i]                        = questNodeModel;
                questNodeModels[i].AvailableQuestModels   = cityZoneView.QuestNodeZoneViews[i].AvailableQuests;
                questNodeModels[i].ZoneBasedIndex         = cityZoneView.QuestNodeZoneViews[i].ZoneBasedIndex;
				
				QuestNodeZoneView questNodeZoneView = cityZoneView.QuestNodeZoneViews[i];

				// Prerequisites are rebuilt from scratch for each listing, replacing any array set
				// by an earlier city.
				questNodeModels[i].QuestNodePrereqModels = new QuestNodePrereqModel[questNodeZoneView.QuestNodePrerequisites.Length];

				for (int j = 0; j < questNodeZoneView.QuestNodePrerequisites.Length; j++)
				{
					QuestNodePrereqModel questNodePrereqModel = default(QuestNodePrereqModel);
					// Each prerequisite keeps only the referenced node's zone-based index and
					// minimum level, both read from the prerequisite's view.
					questNodePrereqModel.QuestNodeZoneBasedIndex = questNodeZoneView.QuestNodePrerequisites[j].QuestNodeZoneView.ZoneBasedIndex;
					questNodePrereqModel.ZeroBasedMinLevel = questNodeZoneView.QuestNodePrerequisites[j].ZeroBasedMinLevel;
					// Writing through the ref local stores the struct straight into the array
					// slot, with the same effect as assigning to the element.
					ref QuestNodePrereqModel currentQuestNodePrereqModel = ref questNodeModels[i].QuestNodePrereqModels[j];
					currentQuestNodePrereqModel = questNodePrereqModel;
				}
			}
			cityModel.QuestNodeModels = questNodeModels;
			
			return cityModel;
		}

		private GuildhallModel createGuildhallModel(GuildhallZoneView guildhallZoneView)
		{
			GuildhallModel guildhallModel = new GuildhallModel();

			guildhallModel.InitialCapacity = guildhallZoneView.StartingCapacity;
			guildhallModel.MaxCapacity = guildhallZoneView.MaxCapacity;
			guildhallModel.CapacityInitialCost = guildhallZoneView.CapacityInitialCost;
			guildhallModel.CapacityIncreaseCostPerLevel = guildhallZoneView.CapacityIncreaseCostPerLevel;

			guildhallModel.MinSpawnTurns = guildhallZoneView.MinSpawnTurns;
			guildhallModel.InitialSpawnTurns = guildhallZoneView.InitialSpawnTurns;
			guildhallModel.SpawnTimeInitialCost = guildhallZoneView.SpawnTimeInitialCost;
			guildhallModel.SpawnTimeIncreaseCostPerLevel = guildhallZoneView.SpawnTimeIncreaseCostPerLevel;

			guildhallModel.GildingUnlockCost = guildhallZoneView.GildingUnlockCost;
			guildhallModel.GildedMaxCapacityRatio = guildhallZoneView.GildedMaxCapacityRatio;

			guildhallModel.RestrictedGuildianTypes = guildhallZoneView.RestrictedGuildianTypes;

			return guildhallModel;
		}
	}
}
