/*
 * Groups the player's legacy items by their replacement ID into catalog-item pairs and queues the
 * pairs. It converts one pair at a time through LegacyItemConverter, whose completion callback is
 * processQueue, so each conversion starts only after the previous one reports done. When the queue
 * is empty, it removes every legacy catalog item, together with the player's stack of it, and then
 * calls onCompleteHandler. The catalog and player inventory are fetched from the container at
 * construction, so a CatalogModel must already be registered, as LoadCatalogCMD does.
 */
using DIFramework;
using Inventory.Conversion;
using Player;
using System.Collections.Generic;
using UnityEngine;

namespace Inventory.Commands
{
    public class ConvertLegacyItemsCMD
    {
        private System.Action onCompleteHandler;
        private CatalogModel catalogModel;
        private InventoryModel playerInventoryModel;
        private LegacyItemConverter legacyItemConverter;
        private Queue<CatalogItemToLegacyListPair> conversionQueue = new Queue<CatalogItemToLegacyListPair>();
        private CatalogItemToLegacyListPair currentItem;

        public ConvertLegacyItemsCMD(System.Action onCompleteHandler)
        {
            this.onCompleteHandler = onCompleteHandler;
            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            legacyItemConverter = new LegacyItemConverter();
        }

        public void Execute()
        {
            Dictionary<string, CatalogItemToLegacyListPair> catalogItemToLegacyHash = new Dictionary<string, CatalogItemToLegacyListPair>();

            List<ItemModel> playerItems = playerInventoryModel.AllItems;
            for (int i = 0; i < playerItems.Count; i++)
            {
                // Only legacy items that name a replacement ID are converted. A legacy item with
                // an empty NonLegacyID is still removed at the end if the catalog marks its ID as
                // legacy.
                if (playerItems[i].IsLegacy && !string.IsNullOrEmpty(playerItems[i].NonLegacyID))
                {
                    CatalogItemToLegacyListPair entry = null;
                    // Items are keyed by NonLegacyID, so legacy items A and B that both point to
                    // "X" share one pair whose list is [A, B].
                    if(!catalogItemToLegacyHash.TryGetValue(playerItems[i].NonLegacyID, out entry))
                    {
                        ItemModel catalogItemModel = catalogModel.GetItemByID(playerItems[i].NonLegacyID);
                        // When the target is missing, nothing is stored, so each later item with
                        // the same NonLegacyID repeats the lookup and logs again.
                        if(catalogItemModel == null)
                        {
                            Debug.LogError("Can't convert legacy item with ID: " + playerItems[i].ID + " to item with ID: " + playerItems[i].NonLegacyID);
                            continue;
                        }

                        entry = new CatalogItemToLegacyListPair();
                        entry.CatalogItemModel = catalogItemModel;
                        entry.PlayerOwnedLegacyItems = new List<ItemModel>();
                        catalogItemToLegacyHash.Add(catalogItemModel.ID, entry);
                    }

                    entry.PlayerOwnedLegacyItems.Add(playerItems[i]);
                }
            }

            foreach (KeyValuePair<string, CatalogItemToLegacyListPair> entry in catalogItemToLegacyHash)
            {
                conversionQueue.Enqueue(entry.Value);
            }

            // If nothing was queued, processQueue goes straight to cleanup and completion inside
            // this call.
            processQueue();
        }

        private void processQueue()
        {
            if(conversionQueue.Count == 0)
            {
                //All done remove the legacy items from the catalog AND player inventory
                for(int i = catalogModel.AllItems.Count - 1; i >= 0; i--)
                {
                    // The loop counts down from the end, so removing an entry does not shift the
                    // indices still to be visited.
                    if(catalogModel.AllItems[i].IsLegacy)
                    {
                        // The player's copy is found by the legacy catalog ID. If the player
                        // doesn't own it, only the catalog entry is removed.
                        ItemModel playerItem = playerInventoryModel.GetItemByID(catalogModel.AllItems[i].ID);
                        // Each legacy item goes from the catalog and the inventory with its whole stack.
                        if (playerItem != null) { playerInventoryModel.RemoveItem(playerItem, removeAllFromStack: true); }
                        catalogModel.RemoveItem(catalogModel.AllItems[i], removeAllFromStack: true);
                    }
                }

                onCompleteHandler();
                return;
            }

            // When the converter calls back before returning, as its early exits do, the next pair
            // is processed inside this call.
            currentItem = conversionQueue.Dequeue();
            legacyItemConverter.ConvertItemAndUpdateInventory(currentItem, playerInventoryModel, processQueue);
        }
    }
}
