/*
 * Reads a zone's gilding string from the player's zone key item and applies it to each guildhall's
 * gilding flags. The string is split on commas into one segment per city, and each character in a
 * segment is a digit whose bits set HasUnlockedGilding (1), HasGildedDoubleSpawn (2) and
 * HasGildedMaxCapacity (4). Cities are matched to segments by ZoneBasedIndex, and guildhalls by
 * their position in the segment. This is the read side of the format SaveZoneGildingDataCMD
 * writes.
 */
using Inventory.ZoneKeys;
using World.Zones;
using World.Zones.Cities;
using World.Zones.Guildhalls;

namespace World.Commands
{
    public static class LoadZoneGildingDataSCMD
    {
        public static void Execute(ZoneModel zoneModel)
        {
            // The zone index derived from the model's ID selects the key, and the lookup only
            // returns a key whose RawGildingData is non-empty.
            ZoneKeyItemModel zoneKeyWithGildingData = getZoneKeyWithGildingData(zoneModel.GetZoneIndexFromID());
            if (zoneKeyWithGildingData == null)
            {
                // With no matching key, every guildhall keeps the flags it already had.
                return;
            }

            // For example, "31,07" gives the segments "31" and "07", one per city in
            // ZoneBasedIndex order.
            string[] unparsedGildingDataForCity = zoneKeyWithGildingData.RawGildingData.Trim().Split(',');
            
            int[][] bitMasksToParse = new int[unparsedGildingDataForCity.Length][];
            
            // For each city, parse the bitMasks
            for (int i = 0; i < bitMasksToParse.Length; i++)
            {
                int[] bitMaskToParse = new int[unparsedGildingDataForCity[i].Length];
                for (int j = 0; j < bitMaskToParse.Length; j++)
                {
                    // Subtracting '0' turns a digit character into its value; for example, '7'
                    // becomes 7, which sets all three flags below.
                    bitMaskToParse[j] = unparsedGildingDataForCity[i][j] - '0';    // Get the int value of the char
                }
                bitMasksToParse[i] = bitMaskToParse;
            }
            
            // Go through each guildhall and set the appropriate values based off of the corresponding bitMask
            for (int i = 0; i < zoneModel.CityModels.Length; i++)
            {
                CityModel cityModel = zoneModel.CityModels[i];
                
                // A city whose index has no segment keeps its current flags.
                if (cityModel.ZoneBasedIndex >= bitMasksToParse.Length)
                {
                    UnityEngine.Debug.LogWarning("Invalid ZoneBasedIndex for city.  Ignoring gilding data.");
                    continue;
                }
                
                int[] bitMaskForCity = bitMasksToParse[cityModel.ZoneBasedIndex];
                for (int j = 0; j < cityModel.GuildhallModels.Length; j++)
                {
                    // A segment shorter than the city's guildhall list leaves the remaining
                    // guildhalls unchanged.
                    if (j >= bitMaskForCity.Length)
                    {
                        UnityEngine.Debug.LogWarning("No gilding data for guildhall at index " + j + ".  Ignoring.");
                        continue;
                    }
                    
                    GuildhallModel guildhallModel = cityModel.GuildhallModels[j];
                    int bitMaskForGuildhall = bitMaskForCity[j];

                    // For example, digit 5 (binary 101) sets unlocked and max capacity and clears
                    // double spawn.
                    guildhallModel.HasUnlockedGilding = (bitMaskForGuildhall & 0x01) == 0x01;
                    guildhallModel.HasGildedDoubleSpawn = (bitMaskForGuildhall & 0x02) == 0x02;
                    guildhallModel.HasGildedMaxCapacity = (bitMaskForGuildhall & 0x04) == 0x04;
                }
            }
        }
        #region Private
        
        /// <summary>
        /// Returns the first key item in the player's inventory whose ZoneIndex matches and whose
        /// RawGildingData is non-empty, or null if there is none or the item list is null. Unlike
        /// the lookup in SaveZoneGildingDataCMD, it never falls back to a key without data.
        /// </summary>
        private static ZoneKeyItemModel getZoneKeyWithGildingData(int zoneKeyIndex)
        {
            // The player model is resolved from the container on each call, not cached.
            Inventory.InventoryModel playerInventoryModel = DIFramework.AppContext.Container.GetRegisteredInstance<Player.PlayerModel>().InventoryModel;
            System.Collections.Generic.List<Inventory.ItemModel> zoneKeyItemModels = playerInventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();

            if (zoneKeyItemModels == null)
            {
                return null;
            }
            
            for (int i = 0; i < zoneKeyItemModels.Count; i++)
            {
                ZoneKeyItemModel zoneKeyItemModel = zoneKeyItemModels[i] as ZoneKeyItemModel;
                if (zoneKeyItemModel.ZoneIndex == zoneKeyIndex && !string.IsNullOrEmpty(zoneKeyItemModel.RawGildingData))
                {
                    return zoneKeyItemModel;
                }
            }
            
            return null;
        }
        
        #endregion
    }
}
