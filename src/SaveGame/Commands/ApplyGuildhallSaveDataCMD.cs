/*
 * Restores guildhall state from save data onto the world's live models. Execute first indexes the
 * player's owned guildians by type. For each active zone it then decodes the saved guildhalls,
 * groups them by city index and applies them in order to that city's guildhall models. Capacity
 * and spawn turns are always applied, and an owned guildian is equipped when ownership, the equip
 * limit, tutorial progress and the guildhall's restriction allow. Missing zones, bad city indices
 * and unusable guildians are logged as warnings and skipped rather than stopping the load.
 */
using Inventory.Guildians;
using Player;
using Prestige;
using System.Collections.Generic;
using Tutorial;
using World;
using World.Zones;
using System;
using World.Zones.Cities;
using World.Zones.Guildhalls;
using DIFramework;

namespace SaveGame.Commands
{
    public class ApplyGuildhallSaveDataCMD
    {
        private ZoneGuildhallsSaveData zoneGuildhallsSaveData;

        private PlayerModel playerModel;
        private WorldModel worldModel;

        public ApplyGuildhallSaveDataCMD(ZoneGuildhallsSaveData zoneGuildhallsSaveData)
        {
            this.zoneGuildhallsSaveData = zoneGuildhallsSaveData;
            
            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
        }

        public void Execute()
        {
            List<Inventory.ItemModel> guildiansList = playerModel.InventoryModel.GetAllItemsOfType<GuildianItemModel>();

            // Make a dictionary of all the guildians we own to Guildian Item Model where possible
            Dictionary<GuildianType, GuildianItemModel> guildianDictionary = new Dictionary<GuildianType, GuildianItemModel>();
            // Only the first owned model of each type is kept and later duplicates are ignored, so
            // all equipping goes through that one instance.
            if (guildiansList != null)
            {
                for (int i = 0; i < guildiansList.Count; i++)
                {
                    GuildianItemModel model = guildiansList[i] as GuildianItemModel;
                    if (!guildianDictionary.ContainsKey(model.GuildianType))
                    {
                        guildianDictionary.Add(model.GuildianType, model);
                    }
                }
            }

            // Parse through each zone
            for (int zoneIndex = 0; zoneIndex < worldModel.ActiveZoneModels.Count; ++zoneIndex)
            {
                ZoneModel zone = worldModel.ActiveZoneModels[zoneIndex];
                // The zone's prestige set is fetched once per zone and shared by all of its
                // guildhalls.
                PrestigeMultipliersSet prestigeSet = zone.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(zone.PrestigeDifficultyType);

                // Decoded from bytes inside the zone loop, so this runs once per active zone.
                Dictionary<string, GuildhallSaveData[]> zoneGuildhallDictionary = zoneGuildhallsSaveData.GetZoneQuestsFromBytes();

                // A zone without saved guildhalls keeps whatever state its guildhall models
                // already hold.
                if (!zoneGuildhallDictionary.ContainsKey(zone.ID))
                {
                    UnityEngine.Debug.LogWarning("Guildhall Save Data doesn't exist for zone: " + zone.ID + ".  Ignoring.");
                    continue;
                }

                GuildhallSaveData[] guildhallSaveData = zoneGuildhallDictionary[zone.ID];

                // Group all our guildhall save data by city
                Dictionary<int, List<GuildhallSaveData>> guildhallSaveDataGroupedByCity = new Dictionary<int, List<GuildhallSaveData>>();
                // Grouping keeps the saved order within each city, and that order pairs entries
                // with guildhall models by position.
                for (int i = 0; i < guildhallSaveData.Length; ++i)
                {
                    if (!guildhallSaveDataGroupedByCity.ContainsKey(guildhallSaveData[i].CityIndex))
                    {
                        guildhallSaveDataGroupedByCity.Add(guildhallSaveData[i].CityIndex, new List<GuildhallSaveData>());
                    }

                    guildhallSaveDataGroupedByCity[guildhallSaveData[i].CityIndex].Add(guildhallSaveData[i]);
                }

                // Now parse each city's save data
                foreach (KeyValuePair<int, List<GuildhallSaveData>> pair in guildhallSaveDataGroupedByCity)
                {
                    int cityZeroBasedIndex = pair.Key;
                    // Only indices past the end of the city array are rejected here.
                    if (cityZeroBasedIndex >= zone.CityModels.Length)
                    {
                        UnityEngine.Debug.LogWarning("Invalid city index " + cityZeroBasedIndex + " for Zone : " + zone.ID + ". Ignoring.");
                        continue;
                    }

                    CityModel cityModel = zone.CityModels[cityZeroBasedIndex];
                    List<GuildhallSaveData> cityGuildhallSaveData = pair.Value;
                    if (cityGuildhallSaveData.Count > cityModel.GuildhallModels.Length)
                    {
                        UnityEngine.Debug.LogWarning("City " + cityModel.ID + " has fewer Guilhalls than specified in save data (" + cityModel.GuildhallModels.Length + " vs " + cityGuildhallSaveData.Count + ").  Ignoring extras.");
                    }

                    // Takes the smaller of the two counts. A city with 3 guildhalls and 5 saved
                    // entries applies the first 3 entries, and 2 saved entries update only the
                    // first 2 guildhalls.
                    int guildhallLoopCount = cityModel.GuildhallModels.Length <= cityGuildhallSaveData.Count ? cityModel.GuildhallModels.Length : cityGuildhallSaveData.Count;

                    // Now parse each
                    for (int i = 0; i < guildhallLoopCount; ++i)
                    {
                        GuildhallModel guildhallModel = cityModel.GuildhallModels[i];

                        guildhallModel.ZonePrestigeMultipliersSet = prestigeSet; // This needs to be set before we do anything to the model.
                        // Capacity and spawn turns are set before any guildian check, so they stay
                        // restored even when the guildian step is skipped below.
                        guildhallModel.CurrentCapacity = cityGuildhallSaveData[i].Capacity;
                        guildhallModel.SpawnTurns = cityGuildhallSaveData[i].SpawnTurns;

                        // If the save data's guildian type isnt any, load the actual owned instance
                        if (cityGuildhallSaveData[i].GuildianType != GuildianType.All)
                        {
                            if (!guildianDictionary.ContainsKey(cityGuildhallSaveData[i].GuildianType))
                            {
                                UnityEngine.Debug.LogWarning("Player doesn't own guildian " + cityGuildhallSaveData[i].GuildianType.ToString() + " specified in save data. Can't equip to Guildhall. Ignoring.");
                                continue;
                            }

                            GuildianItemModel ownedGuildian = guildianDictionary[cityGuildhallSaveData[i].GuildianType];
                            // The limit is read from the shared owned instance, which this same
                            // pass updates through NumEquipped.
                            if (ownedGuildian.NumEquipableRemaining <= 0)
                            {
                                UnityEngine.Debug.LogWarning("Player has reached equippable limit for guildian " + cityGuildhallSaveData[i].GuildianType + " specified in save data.  Ignoring.");
                                continue;
                            }

                            // Don't assign the first guildhall if we are still in the city 16 tutorial
                            if (zone.GetZoneIndexFromID() == 1 && !playerModel.TutorialProgressData.IsStepComplete(TutorialStep.CLOSE_CITY_17))
                            {
                                // While that tutorial step is open in zone index 1, the guildhall
                                // gets no guildian, and a full guildhall is lowered to one below
                                // its maximum.
                                if (guildhallModel.CurrentCapacity == guildhallModel.MaxCapacity)
                                {
                                    guildhallModel.CurrentCapacity -= 1;
                                }
                                continue;
                            }
                            else if (!guildhallModel.IsGuildianTypeRestricted(ownedGuildian.GuildianType))
                            {
                                // A restricted guildian type is skipped without a warning, leaving
                                // the guildhall's guildian as it was.
                                guildhallModel.GuildianItemModel = ownedGuildian;
                                // Counts this equip on the shared owned instance, so several
                                // guildhalls can reference the same model.
                                ownedGuildian.NumEquipped++;
                            }
                        }
                    }
                }
            }
        }
    }
}
