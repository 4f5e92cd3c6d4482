/*
 * Encodes the gilding flags of every guildhall in a zone into the comma-separated digit string
 * that LoadZoneGildingDataSCMD reads. It also deducts the gem cost of the guildhall just gilded
 * and sends the string and the cost to GildingService. Each city becomes one segment placed at its
 * ZoneBasedIndex, with one digit per guildhall in array order. The target key is one with existing
 * gilding data, or failing that the first key for the zone; if there is no key at all, nothing is
 * charged or sent.
 */
using DIFramework;
using Inventory.ZoneKeys;
using Net.Services.Inventory;
using World.Zones;
using World.Zones.Cities;
using World.Zones.Guildhalls;

namespace World.Commands
{
    public class SaveZoneGildingDataCMD
    {
        #region Constructor

        public SaveZoneGildingDataCMD(string zoneID, GuildhallModel unlockedGuildhallModel)
        {
            this.zoneID = zoneID;
            this.unlockedGuildhallModel = unlockedGuildhallModel;
            
            worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<Player.PlayerModel>().InventoryModel;
            gildingService = AppContext.Container.GetRegisteredInstance<GildingService>();
        }

        #endregion
        
        #region Public

        public void Execute()
        {
            // Build raw gilding data string
            ZoneModel zoneModel = worldModel.GetZoneModelByID(zoneID);
            string rawData = "";
            // Stays 0 unless unlockedGuildhallModel is one of this zone's guildhalls.
            int cost = 0;
            // The array is sized by city count, so every ZoneBasedIndex must be below
            // CityModels.Length; a slot no city fills joins as an empty segment, because
            // string.Join treats null as empty.
            string[] allCityData = new string[zoneModel.CityModels.Length];
            for (int i = 0; i < zoneModel.CityModels.Length; i++)
            {
                CityModel cityModel = zoneModel.CityModels[i];
                // Build bit mask from guildhall data
                string bitMaskString = "";
                for (int j = 0; j < cityModel.GuildhallModels.Length; j++)
                {
                    GuildhallModel guildhallModel = cityModel.GuildhallModels[j];
                    // The bits never overlap, so the sum equals a bitwise OR; for example,
                    // unlocked plus max capacity gives 1 + 4 = 5. Each mask is 0 to 7, one digit.
                    int bitMask = (guildhallModel.HasUnlockedGilding ? 0x01 : 0) +
                        (guildhallModel.HasGildedDoubleSpawn ? 0x02 : 0) +
                        (guildhallModel.HasGildedMaxCapacity ? 0x04 : 0);
                    
                    bitMaskString += bitMask;

                    // This is a reference comparison, so it matches only the exact model instance
                    // passed to the constructor.
                    if (unlockedGuildhallModel == guildhallModel)
                    {
                        cost = unlockedGuildhallModel.GildingUnlockCost;
                    }
                }

                allCityData[cityModel.ZoneBasedIndex] = bitMaskString;
            }

            // For example, two cities with "31" and "07" join to "31,07".
            rawData = string.Join(",", allCityData);
            
            ZoneKeyItemModel zoneKeyItemModel = getZoneKeyWithGildingData(zoneModel.GetZoneIndexFromID());
            // Returning here skips the gem deduction, so nothing is charged without a key.
            if (zoneKeyItemModel == null)
            {
                return;
            }

             //Update inventory
            playerInventoryModel.GemsCurrencyAmount -= cost;

            // The service receives the same cost already deducted locally, along with the key's
            // instance ID.
            gildingService.UpdateGildingData(zoneKeyItemModel.InstanceID, rawData, cost);
        }

        #endregion
        
        #region Private
        
        /// <summary>
        /// Returns the first matching key that has non-empty RawGildingData, otherwise the first
        /// key for the zone, and otherwise null.
        /// </summary>
        private ZoneKeyItemModel getZoneKeyWithGildingData(int zoneKeyIndex)
        {
            System.Collections.Generic.List<Inventory.ItemModel> zoneKeyItemModels = playerInventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();

            ZoneKeyItemModel fallback = null;
            for (int i = 0; i < zoneKeyItemModels.Count; i++)
            {
                ZoneKeyItemModel zoneKeyItemModel = zoneKeyItemModels[i] as ZoneKeyItemModel;
                if (zoneKeyItemModel.ZoneIndex == zoneKeyIndex)
                {
                    if (fallback == null)
                    {
                        fallback = zoneKeyItemModel;
                    }
                    
                    if (!string.IsNullOrEmpty(zoneKeyItemModel.RawGildingData))
                    {
                        return zoneKeyItemModel;
                    }
                }
            }
            
            return fallback;
        }
        
        #endregion

        #region Private
        private string zoneID;
        private GuildhallModel unlockedGuildhallModel;
        private WorldModel worldModel;
        private Inventory.InventoryModel playerInventoryModel;
        private GildingService gildingService;
        #endregion
    }
}
