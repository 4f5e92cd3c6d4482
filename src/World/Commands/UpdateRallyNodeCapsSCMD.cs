/*
 * Sets each rally point quest's ability amount to the total capacity, including gilding, of the
 * occupied guildhalls in the cities that hold its quest node. The quest's level is lowered when it
 * exceeds that total minus one. UpdateAllRallyQuestsInZone walks every quest node in the zone,
 * picks those whose current quest is Special and has a RallyPoint ability, and passes that
 * ability's index so UpdateRallyQuest does not search again.
 */
using System;
using System.Linq;
using UnityEngine;
using World.Zones;
using World.Zones.Quests;
using World.Zones.Quests.QuestAbilities;

namespace World.Commands
{
    public static class UpdateRallyNodeCapsSCMD
    {
        public static void UpdateAllRallyQuestsInZone(ZoneModel zoneModel)
        {
            for (int i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; i++)
            {
                QuestNodeModel questNodeModel = zoneModel.AllQuestNodeModelsInZone[i];

                // Nodes without a quest, or whose quest is not Special, are skipped even if they
                // carry a rally ability.
                if (questNodeModel.CurrentQuestModel == null || questNodeModel.CurrentQuestModel.QuestType != QuestType.Special)
                {
                    continue;
                }
                
                for (int j = 0; j < questNodeModel.CurrentQuestModel.QuestAbilityDataPairs.Length; j++)
                {
                    QuestAbilityDataPair questAbilityDataPair = questNodeModel.CurrentQuestModel.QuestAbilityDataPairs[j];
                    if (questAbilityDataPair.QuestAbilityType == QuestAbilityType.RallyPoint)
                    {
                        UpdateRallyQuest(questNodeModel, zoneModel, j);
                        // Only the first RallyPoint pair of a quest is updated.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// An index of -1 means the method searches for the first RallyPoint pair itself and throws
        /// if none exists; CurrentQuestModel must not be null.
        /// </summary>
        public static void UpdateRallyQuest(QuestNodeModel questNodeModel, ZoneModel zoneModel, int rallyAbilityIndex = -1)
        {
            if (rallyAbilityIndex == -1)
            {
                for (int i = 0; i < questNodeModel.CurrentQuestModel.QuestAbilityDataPairs.Length; i++)
                {
                    if (questNodeModel.CurrentQuestModel.QuestAbilityDataPairs[i].QuestAbilityType == QuestAbilityType.RallyPoint)
                    {
                        rallyAbilityIndex = i;
                        break;
                    }
                }

                if (rallyAbilityIndex == -1)
                {
                    throw new Exception("Invalid quest passed into UpdateRallyQuest");
                }
            }
            
            int totalGuildhallCapacity = 0;
            for (int i = 0; i < zoneModel.CityModels.Length; i++)
            {
                World.Zones.Cities.CityModel city = zoneModel.CityModels[i];
                // A quest node listed in several cities adds capacity from each of them.
                if (!city.QuestNodeModels.Contains(questNodeModel))
                {
                    // Ignore cities that don't contain quest.
                    continue;
                }
                
                for (int k = 0; k < city.GuildhallModels.Length; k++)
                {
                    // Guildhalls without a guildian contribute nothing.
                    if (city.GuildhallModels[k].GuildianItemModel != null)
                    {
                        totalGuildhallCapacity += city.GuildhallModels[k].GetCurrentCapacityWithGilding();
                    }
                }
            }

            questNodeModel.CurrentQuestModel.QuestAbilityDataPairs[rallyAbilityIndex].QuestAbilityParams.AbilityAmount = totalGuildhallCapacity;
            // For example, a capacity of 4 with Level 5 gives 3 < 5, so the level drops to 3; a
            // quest at Level 3 is left unchanged.
            if (totalGuildhallCapacity - 1 < questNodeModel.CurrentQuestModel.Level)
            {
                // Need to update level multiplier too as we may be out of rally range.
                questNodeModel.CurrentQuestModel.SetLevelAndPrestigeMultipliersSet(totalGuildhallCapacity - 1, questNodeModel.ZonePrestigeMultipliersSet);
            }
        }
    }
}
