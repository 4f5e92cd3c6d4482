/*
 * Grants the chest reward for a finished boss quest and turns boss-chest grants from the inventory
 * service into entries in the player's inventory model. GrantChestFromBoss builds a chest item ID
 * from the quest's loot rarity raised by the zone's prestige difficulty, and grants the
 * prestige-based number of chests. It then spawns a chest view at the node if one exists, sends an
 * analytics event and runs the boss notification command. Separately, the constructor subscribes
 * onItemGranted to ItemGranted, which clones the catalog model of each granted boss chest and adds
 * it to the player inventory under the granted instance ID.
 */
using GuildQuestAnalytics;
using Notifications.Commands;
using Net.Services.Inventory;
using DIFramework;
using Inventory.Chests;
using Player;
using System;
using World.Commands;
using Utils;
using Prestige;

namespace World.Zones.Quests
{
    public class BossChestRewardController
    {
        private InventoryService inventoryService;
        private Inventory.InventoryModel playerInventoryModel;
        private Inventory.CatalogModel catalogModel;
        private AnalyticsController analyticsController;
        private WorldModel worldModel;

        public BossChestRewardController()
        {
            inventoryService = AppContext.Container.GetRegisteredInstance<InventoryService>();
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            catalogModel = AppContext.Container.GetRegisteredInstance<Inventory.CatalogModel>();
            analyticsController = AppContext.Container.GetRegisteredInstance<AnalyticsController>();
            worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();

            inventoryService.ItemGranted += onItemGranted;
        }

        public void GrantChestFromBoss(QuestNodeController questNodeController)
        {
            // Only boss quests may get here; any other type throws before anything is granted.
            if (questNodeController.QuestNodeModel.CurrentQuestModel.QuestType != QuestType.Boss)
                throw new Exception("Non-Boss quest asking for chest reward.");

            PrestigeDifficultyType prestigeDifficultyType = questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet.PrestigeDifficultyType;
            Rarity.RarityType rarityType = questNodeController.QuestNodeModel.CurrentQuestModel.LootRarity;
            // Adds the prestige upgrade to the enum's underlying integer. For example, a rarity
            // with value 2 and an upgrade of 1 becomes value 3; the result is not checked against
            // the defined rarities.
            rarityType += PrestigeConstants.GetChestRarityUpgradeForPrestigeLevel(prestigeDifficultyType);
            
            // The ID is the literal prefix followed by the rarity's integer value. It must match a
            // catalog item for the view and onItemGranted to find a ChestItemModel.
            string chest_ItemID = "chest_" + ((int)rarityType).ToString();

            // Also the total number of chests granted. At zero or below no grant call is made, but
            // the view, analytics and notification below still run.
            int numChestsToGive = PrestigeConstants.GetBonusChestsForPrestigeLevel(prestigeDifficultyType);

            for (int i = 0; i < numChestsToGive; ++i)
            {
                // This class touches the player inventory model only in onItemGranted, not here.
                inventoryService.GrantItem(chest_ItemID);
            }

            // spawn chest view at treasure chest node:
            if (questNodeController.QuestNodeZoneView != null)
            {
                // The as-cast yields null if the ID does not name a ChestItemModel, and the
                // command receives that null.
                ChestItemModel chestItemModel = catalogModel.GetItemByID(chest_ItemID) as ChestItemModel;
                new SpawnChestViewAtQuestNodeCMD(questNodeController, chestItemModel).Execute();
            }

            SendAnalytics(questNodeController.QuestNodeModel.ParentZoneID, chest_ItemID, questNodeController.QuestNodeModel.ZoneBasedIndex);
            new SetLocalNotificationForBossCMD().Execute();
        }
        
        private void SendAnalytics(string zoneID, string chestItemID, int nodeIndex)
        {
            AnalyticEvent analyticEvent = new AnalyticEvent("EarnedChestTwo");
            analyticEvent.AddInformation("ChestName", chestItemID);
            analyticEvent.AddInformation("ZoneIndex", zoneID);
            analyticEvent.AddInformation("NodeIndex", nodeIndex);
            // Reads the prestige level from the zone model looked up by ID, not from the node's
            // multiplier set.
            analyticEvent.AddInformation("PrestigeLevel", (int)worldModel.GetZoneModelByID(zoneID).PrestigeDifficultyType);
            analyticsController.SendMessage(analyticEvent);
        }

        #region
        /// <summary>
        /// Runs for every item granted through the service, not only for those from
        /// GrantChestFromBoss. Non-chest items and chests that are not boss chests are ignored.
        /// </summary>
        private void onItemGranted(RawGrantedItem rawGrantedItem)
        {
            ChestItemModel chestItemModel = catalogModel.GetItemByID(rawGrantedItem.ItemID) as ChestItemModel;
            if (chestItemModel == null)
                return;

            if (!chestItemModel.IsBossChest)
                return;

            // Clones the catalog model so that setting InstanceID changes only this inventory
            // entry.
            ChestItemModel clonedChestItemModel = chestItemModel.Clone() as ChestItemModel;
            clonedChestItemModel.InstanceID = rawGrantedItem.InstanceID;
            playerInventoryModel.AddItemFromRawData(clonedChestItemModel, rawGrantedItem);
        }
        #endregion
    }
}
