/*
 * Restores each active zone's quest nodes from saved per-zone node records, then refreshes quest
 * prerequisites. Execute walks WorldModel.ActiveZoneModels, looks up the zone's QuestNodeSaveData
 * array by zone ID and pairs its entries with AllQuestNodeModelsInZone by position. For each
 * paired node it restores the unlocked flag, picks the saved quest out of AvailableQuestModels,
 * and restores its level, prestige multipliers, and either progress or recharge state.
 * Prerequisites are updated only after every zone has been processed, through
 * UpdateQuestPreRequsFromSaveCMD.
 */
using System.Collections.Generic;
using UnityEngine;
using World;
using World.Zones;
using World.Zones.Quests;
using World.Zones.Quests.QuestAbilities;
using World.Commands;
using UI.Commands;

namespace SaveGame.Commands
{
	public class ApplyQuestSaveDataCMD
	{
		private ZoneQuestsSaveData zoneQuestSaveData;
		private WorldController worldController;
			
		public ApplyQuestSaveDataCMD(ZoneQuestsSaveData zoneQuestSaveData)
		{
			this.zoneQuestSaveData = zoneQuestSaveData;
			// Resolved once at construction; Execute works on whatever active zones this
			// controller holds when it runs.
			worldController = DIFramework.AppContext.Container.GetRegisteredInstance<WorldController>();
		}

		public void Execute()
		{
            Dictionary<string, QuestNodeSaveData[]> questNodeSavesByZone = zoneQuestSaveData.GetQuestNodeSavesByZone();

			for (int i = 0; i < worldController.WorldModel.ActiveZoneModels.Count; i++)
			{
				ZoneModel zoneModel = worldController.WorldModel.ActiveZoneModels[i];

                
                // Multipliers follow the zone's current PrestigeDifficultyType and are shared by
                // every restored node and quest in this zone.
                Prestige.PrestigeMultipliersSet multipliersSet = zoneModel.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(zoneModel.PrestigeDifficultyType);

                // A zone with no saved entries is only logged; its nodes keep their current state.
                if (!questNodeSavesByZone.ContainsKey(zoneModel.ID))
                {
                    Debug.LogWarning("No QuestNode save data found for zone: " + zoneModel.ID + ". Ignoring.");    
                }
                else
                {
                    
                    QuestNodeSaveData[] nodeSaves = questNodeSavesByZone[zoneModel.ID];

                    int numNodes = 0;
                    // Entries are matched to nodes by position, so the count is the smaller of the
                    // two: 12 saves for 10 nodes applies the first 10. With fewer saves than
                    // nodes, the trailing nodes are left unchanged, including their multipliers
                    // set.
                    if (nodeSaves.Length > zoneModel.AllQuestNodeModelsInZone.Count)
                    {
                        Debug.LogWarning("Zone save data contains more node entries than # of nodes in Zone.  Additional will be ignored.");
                        numNodes = zoneModel.AllQuestNodeModelsInZone.Count;
                    }
                    else
                    {
                        numNodes = nodeSaves.Length;
                    }

                    for (int j = 0; j < numNodes; j++)
                    {
                        QuestNodeModel nodeModel = zoneModel.AllQuestNodeModelsInZone[j];

                        nodeModel.ZonePrestigeMultipliersSet = multipliersSet;

                        QuestNodeSaveData nodeSaveData = nodeSaves[j];

                        nodeModel.Unlocked = nodeSaveData.Unlocked;

                        if (nodeSaveData.IsQuestEmpty)
                        {
                            nodeModel.CurrentQuestModel = null;
                        }
                        else
                        {
                            // An index at or past the end of AvailableQuestModels leaves the node
                            // empty instead of indexing out of range.
                            if (nodeModel.AvailableQuestModels.Length <= nodeSaveData.AvailableQuestsIndex)
                            {
                                Debug.Log("Available quest index specified in QuestNode save data is out of range <zone: " + zoneModel.ID + ", node#: " + j + ">.  Setting to empty.");
                                nodeModel.CurrentQuestModel = null;
                            }
                            else
                            {
                                // Set node's quest to the one in the save
                                QuestModel questModel = nodeModel.AvailableQuestModels[nodeSaveData.AvailableQuestsIndex];
                                // The saved level is applied together with the zone's multipliers
                                // set before progress or recharge state is restored.
                                questModel.SetLevelAndPrestigeMultipliersSet(nodeSaveData.Level, multipliersSet);
                                
                                // Set quests normalized progress and recharging state
                                if (nodeSaveData.IsRecharging)
                                {
                                    // Saved progress for a recharging quest is a fraction of
                                    // RechargeTurns, turned back into whole turns by truncation:
                                    // RechargeTurns 10 and progress 0.55 give 5 elapsed turns.
                                    int rechargeTurnsElapsed = (int)(questModel.RechargeTurns * nodeSaveData.NormalizedProgress);
                                    questModel.SetRechargeTurnsElapsed(rechargeTurnsElapsed);   
                                    questModel.IsRecharging = true;
                                }
                                else
                                {
                                    questModel.IsRecharging = false;
                                    
                                    questModel.SetNormalizedProgress(nodeSaveData.NormalizedProgress);    
                                }
                                
                                nodeModel.CurrentQuestModel = questModel;

                                // Only Special quests are scanned for a RallyPoint ability; the
                                // first one found triggers
                                // UpdateRallyNodeCapsSCMD.UpdateRallyQuest for this node and ends
                                // the scan.
                                if (nodeModel.CurrentQuestModel.QuestType == QuestType.Special)
                                {
                                    // Check to see if there's a rally point ability, and update the restrictions for that
                                    for (int k = 0; k < nodeModel.CurrentQuestModel.QuestAbilityDataPairs.Length; k++)
                                    {
                                        QuestAbilityDataPair dataPair = nodeModel.CurrentQuestModel.QuestAbilityDataPairs[k];

                                        if (dataPair.QuestAbilityType == QuestAbilityType.RallyPoint)
                                        {
                                            UpdateRallyNodeCapsSCMD.UpdateRallyQuest(nodeModel, zoneModel, -1);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                
			}

            // Runs once after all zones are restored, so prerequisite updates see every node's
            // final quest state.
            new UpdateQuestPreRequsFromSaveCMD().Execute();
		}
	}
}
