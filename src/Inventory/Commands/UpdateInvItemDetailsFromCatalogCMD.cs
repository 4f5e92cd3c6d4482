using DIFramework;
using System.Collections.Generic;
using UnityEngine;

namespace Inventory.Commands
{
    //After an Inventory response from the Server, update each ItemModel's Catalog details
    public class UpdateInvItemDetailsFromCatalogCMD
    {
        private InventoryModel inventoryModel;
        private CatalogModel catalogModel;

        public UpdateInvItemDetailsFromCatalogCMD(InventoryModel inventoryModel)
        {
            this.inventoryModel = inventoryModel;
            catalogModel = AppContext.Instance.DependencyContainer.GetRegisteredInstance<CatalogModel>();
        }

        public void Execute()
        {
            // Items missing from the catalog are collected first and removed after the loop, since
            // removing inside it would shift the indexes.
            List<ItemModel> idsToRemoveFromPlayerInventory = new List<ItemModel>();

            for (int i = 0; i < inventoryModel.AllItems.Count; i++)
            {
                ItemModel currentInventoryItemModel = inventoryModel.AllItems[i];
                ItemModel itemModelFromCatalog = catalogModel.GetItemByID(currentInventoryItemModel.ID);
                if(itemModelFromCatalog == null)
                {
                    Debug.LogWarning("Catalog doesn't contain an item with ID: " + currentInventoryItemModel.ID + ".  Has the item been removed from the catalog? Removing from player inventory and ignoring.");
                    idsToRemoveFromPlayerInventory.Add(currentInventoryItemModel);
                    continue;
                }

                currentInventoryItemModel.CopyMainDataFrom(itemModelFromCatalog);

                //Hack due to server not assigning UnlockCondition IsUnlocked properly in inventory (but is in catalog)
                if (currentInventoryItemModel.UnlockCondition != null)
                {
                    // Every owned item that has an unlock condition is forced to unlocked.
                    currentInventoryItemModel.UnlockCondition.IsUnlocked = true;
                }
            }

            for (int i = 0; i < idsToRemoveFromPlayerInventory.Count; i++)
            {
                // The whole stack goes, since the catalog no longer holds the item.
                inventoryModel.RemoveItem(idsToRemoveFromPlayerInventory[i], removeAllFromStack: true);
            }
        }
    }
}
