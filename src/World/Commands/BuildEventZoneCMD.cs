/*
 * Resets an event zone the player holds a key for, then sets its quest levels according to the
 * build type. Execute first checks the inventory for a zone key whose index matches the zone. It
 * then sets prestige difficulty back to Normal and clears gilding on the guildhalls and in the
 * gilding service. Every quest node gets a current quest, set to level 0 for Minimum or to its max
 * level otherwise. For Minimum it then raises prerequisite nodes so each node's requirements are
 * met.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using Inventory;
using Inventory.ZoneKeys;
using Net.Services.Inventory;
using Player;
using UI.WorldMap.ZoneDetails;
using UI.WorldMap.ZoneDetails.Pages.Prestige.Commands;
using World.Zones.Guildhalls;
using UI.Commands;
using World.Zones;
using World.Zones.Quests;
using Prestige;

namespace World.Commands
{
	public class BuildEventZoneCMD
	{
		private ZoneModel zoneModel;
		private GildingService gildingService;
		private InventoryModel inventoryModel;
		private EventZoneBuildType eventZoneBuildType;

		public BuildEventZoneCMD(ZoneModel zoneModel, EventZoneBuildType eventZoneBuildType)
		{
			this.zoneModel = zoneModel;
			this.eventZoneBuildType = eventZoneBuildType;
			// Both services are read from the container at construction, so they must be
			// registered before this command is created.
			this.gildingService = AppContext.Container.GetRegisteredInstance<GildingService>();
			inventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
		}

		public void Execute()
		{
			if (zoneModel == null)
			{
				return;
			}

			bool zoneKeyFound = false;
			List<ItemModel> zoneKeyItemModels = inventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();
			for (int i = 0; i < zoneKeyItemModels.Count; i++)
			{
				ZoneKeyItemModel zoneKeyItemModel = zoneKeyItemModels[i] as ZoneKeyItemModel;
				// The loop does not stop at the first match; any key for this zone index is
				// enough.
				if (zoneKeyItemModel.ZoneIndex == zoneModel.ZeroBasedListIndex)
				{
					zoneKeyFound = true;
				}
			}

			if (!zoneKeyFound)
			{
				return;
			}

			zoneModel.HighestDifficultyAttempted = PrestigeDifficultyType.Normal;
			zoneModel.HighestDifficultyAvailable = PrestigeDifficultyType.Normal;
			zoneModel.HighestDifficultyBossDefeatedMask = 0;
			new SetZonePrestigeDifficultyCMD(zoneModel, PrestigeDifficultyType.Normal, true).Execute();

			ResetGuildhallGilding();
			for (int i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; i++)
			{
				QuestNodeModel questNodeModel = zoneModel.AllQuestNodeModelsInZone[i];

				if (questNodeModel.CurrentQuestModel == null)
				{
					// A node with no current quest gets its first available quest, so
					// AvailableQuestModels must not be empty here.
					questNodeModel.CurrentQuestModel = questNodeModel.AvailableQuestModels[0];
				}

				//if zone is pre-built: set zero level for quest nodes;
				//otherwise: set max level for quest nodes;
				questNodeModel.CurrentQuestModel.SetLevelAndPrestigeMultipliersSet(
					eventZoneBuildType == EventZoneBuildType.Minimum ? 0 : questNodeModel.CurrentQuestModel.MaxLevel, 
					questNodeModel.ZonePrestigeMultipliersSet);
			}

			//if zone is pre-built: ensure nothing is locked (so it could be visited in any order);
			//otherwise: nothing to do because everything is unlocked anyway
            
            /*
             * IMPORTANT NOTE: The loops below assume that all quest nodes' prerequisites are in lower zoneBasedIndex positions.
             * 				   (In the ZoneDataCollection class, lower QuestNodeModels' zoneBasedIndex must belong to QuestNodes' prerequisites.)
            */

			if (eventZoneBuildType == EventZoneBuildType.Minimum)
			{
				// Walking from the highest index down lets raises cascade. Suppose node 2 needs
				// node 1 at level 3 and node 1 needs node 0 at level 1. Visiting node 2 lifts node
				// 1 to 3, then visiting node 1 lifts node 0 to 1. The list position is used as the
				// zone-based index.
				for (int i = zoneModel.AllQuestNodeModelsInZone.Count - 1; i >= 0; i--)
				{
					QuestNodeModel questNodeModel = zoneModel.AllQuestNodeModelsInZone[i];

					for (int j = 0; j < questNodeModel.QuestNodePrereqModels.Length; j++)
					{
						QuestNodePrereqModel questNodePrereqModel = questNodeModel.QuestNodePrereqModels[j];
						QuestModel prereqQuestNodeCurrentQuestModel = zoneModel.AllQuestNodeModelsInZone[questNodePrereqModel.QuestNodeZoneBasedIndex].CurrentQuestModel;
						// Levels are only raised here, so a prerequisite already above its minimum
						// keeps its level.
						if (prereqQuestNodeCurrentQuestModel.Level < questNodePrereqModel.ZeroBasedMinLevel)
						{
							prereqQuestNodeCurrentQuestModel.SetLevelAndPrestigeMultipliersSet(
								questNodePrereqModel.ZeroBasedMinLevel,
								questNodeModel.ZonePrestigeMultipliersSet);
						}
					}
				}
			}
		}

        private void ResetGuildhallGilding()
        {
            for (int i = 0; i < zoneModel.CityModels.Length; i++)
            {
                for (int j = 0; j < zoneModel.CityModels[i].GuildhallModels.Length; j++)
                {
                    GuildhallModel guildhallModel = zoneModel.CityModels[i].GuildhallModels[j];
                    guildhallModel.HasUnlockedGilding = false;
                    guildhallModel.HasGildedMaxCapacity = false;
                    guildhallModel.HasGildedDoubleSpawn = false;
                }
            }

            //ok since non-registered gilding entries just don't exist in the gilding data
            List<ItemModel> zoneKeyItemModels = inventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();
            for (int i = 0; i < zoneKeyItemModels.Count; i++)
            {
                ZoneKeyItemModel zoneKeyItemModel = zoneKeyItemModels[i] as ZoneKeyItemModel;
                if (zoneKeyItemModel.ZoneIndex == zoneModel.ZeroBasedListIndex)
                {
                    // Every matching key's instance id gets its gilding data reset, not just the
                    // first.
                    gildingService.ResetGildingData(zoneKeyItemModel.InstanceID);
                }
            }
        }
	}
}
