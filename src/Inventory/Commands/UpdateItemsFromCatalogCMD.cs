/*
 * For each model in the given list, finds the catalog entry with the same ID and copies its main
 * data into the model in place. Items missing from the catalog are logged and left untouched
 * rather than removed.
 */
using DIFramework;
using System.Collections.Generic;
using UnityEngine;

namespace Inventory.Commands
{
    //Update ItemModels with data from the Catalog
    public class UpdateItemsFromCatalogCMD
    {
        private List<ItemModel> inventoryItemModels;
        private CatalogModel catalogModel;

        public UpdateItemsFromCatalogCMD(List<ItemModel> itemModels)
        {
            this.inventoryItemModels = itemModels;
            // The catalog is fetched at construction, so later registrations are not seen by
            // Execute.
            catalogModel = AppContext.Instance.DependencyContainer.GetRegisteredInstance<CatalogModel>();
        }

        public void Execute()
        {
            for (int i = 0; i < inventoryItemModels.Count; i++)
            {
                ItemModel currentInventoryItemModel = inventoryItemModels[i];
                ItemModel itemModelFromCatalog = catalogModel.GetItemByID(currentInventoryItemModel.ID);
                if (itemModelFromCatalog == null)
                {
                    Debug.LogWarning("Catalog doesn't contain an item with ID: " + currentInventoryItemModel.ID + ".  Has the item been removed from the catalog?");
                    continue;
                }
                // CopyMainDataFrom is virtual; for a ChestItemModel it throws unless the catalog
                // entry is also a ChestItemModel.
                currentInventoryItemModel.CopyMainDataFrom(itemModelFromCatalog);
            }
        }
    }
}
