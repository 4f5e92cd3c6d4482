/*
 * Grants a one-off compensation item to players whose save data is at or below version 7. Execute
 * listens for ItemGranted, asks InventoryService to grant the fixed item ID, saves, and flags
 * PlayerModel.RequiresApology. When the grant reply arrives, the item is added locally, either as
 * a chest instance or by unpacking a bundle's currencies, experience and items.
 */
using Inventory;
using Inventory.Bundle;
using Inventory.Chests;
using Net.Services.Inventory;
using Player;
using DIFramework;
using System;

namespace SaveGame.Commands
{
    public class ApologyRewardCMD
    {
        private const string APOLOGY_ITEM_ID = "game_change_bundle";
        private const int APOLOGY_SAVE_VERSION_NUMBER = 7;

        private SaveGameData saveGameData;
        private SaveGameController saveGameController;
        private InventoryService inventoryService;
        private PlayerModel playerModel;
        private CatalogModel catalogModel;

        public ApologyRewardCMD(SaveGameData saveGameData)
        {
            this.saveGameData = saveGameData;

            saveGameController = AppContext.Container.GetRegisteredInstance<SaveGameController>();
            inventoryService = (InventoryService)AppContext.Container.GetRegisteredInstance<Net.Services.Inventory.InventoryService>();
            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
        }

        public void Execute()
        {
            if (saveGameData.Version <= APOLOGY_SAVE_VERSION_NUMBER)
	        {
                // Subscribed before the grant request, so a reply raised during GrantItem is still
                // handled. The save and the flag follow straight away without waiting for that
                // reply.
                inventoryService.ItemGranted += onItemGranted;
                inventoryService.GrantItem(APOLOGY_ITEM_ID);
                saveGameController.SaveGame();
                playerModel.RequiresApology = true;
            }
        }

        private void onItemGranted(RawGrantedItem rawGrantedItem)
        {
            // Grants of other items leave the handler attached, so it keeps waiting for the
            // matching one.
            if (rawGrantedItem.ItemID != APOLOGY_ITEM_ID)
            {
                return;
            }

            inventoryService.ItemGranted -= onItemGranted;

            ItemModel model = catalogModel.GetItemByID(APOLOGY_ITEM_ID);

            ChestItemModel chest = model as ChestItemModel;
            if (chest != null)
            {
                chest = model.Clone() as ChestItemModel;
                chest.InstanceID = rawGrantedItem.InstanceID;
                playerModel.InventoryModel.AddItemFromRawData(chest, rawGrantedItem);
                return;
            }

            BundleItemModel bundle = model as BundleItemModel;
            // Bundles are unpacked locally: currencies are added, experience goes through
            // AddExperience and may level the player up, and each listed item ID is looked up,
            // cloned and added in turn. A model that is neither a chest nor a bundle adds nothing.
            if (bundle != null)
            {
                // Gold refund
                playerModel.InventoryModel.GoldCurrencyAmount += bundle.GoldAmount;
                // Gems
                playerModel.InventoryModel.GemsCurrencyAmount += bundle.GemAmount;
                // SGP
                playerModel.InventoryModel.TotalStarPointsCurrency += bundle.StarPointsAmount;
                // XP
                playerModel.PlayerLevelModel.AddExperience(bundle.XpBoostAmount);

                // Bundle items
                for (int i = 0; i < bundle.ItemIDs.Length; i++)
                {
                    ItemModel itemModel = catalogModel.GetItemByID(bundle.ItemIDs[i]).Clone();
                    playerModel.InventoryModel.AddSingleItem(itemModel);
                }
                return;
            }
        }
    }
}
