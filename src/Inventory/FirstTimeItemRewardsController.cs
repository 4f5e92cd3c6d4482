using System;
using Net.Services.Inventory;
using Player;
using DIFramework;
using UI.Commands;
using System.Collections.Generic;

namespace Inventory
{
    /// <summary>
    /// Show an item after it grants a reward item.
    /// 	1) The Model of an item has FirstTimeRewardIDs populated.
    /// 	2) An item is granted in the client from either an IAP or Playfab item grant event.
    /// 	3) This class intercepts the grant and actually grants the FTR items from the grant ids in the model.
    /// 	4) After the FTR items are granted by the server, it populates the client inventory with new FTR items.
    /// 	5) Then an event is fired to notify the DropReward View Mediator to show the reward page with the FTR items displayed.
    /// </summary>
    public class FirstTimeItemRewardsController
    {
        private InventoryService inventoryService;
        private InventoryModel playerInventoryModel;
        private CatalogModel catalogModel;
        private List<FirstTimeItemsCollection> firstTimeItemCollections = new List<FirstTimeItemsCollection>();
        
        /// <summary>
        /// Both event subscriptions are made here, so the InventoryService, PlayerModel and
        /// CatalogModel must already be registered in the container when this is constructed.
        /// </summary>
        public FirstTimeItemRewardsController()
        {
            inventoryService = AppContext.Container.GetRegisteredInstance<InventoryService>();
            inventoryService.ItemGranted += onItemGranted;

            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            playerInventoryModel.ItemAdded += onItemAdded;
            
            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
        }

        /// <summary>
        /// Runs for every item added to the player inventory. A null FirstTimeRewardIDs always
        /// skips. An empty array passes only when ShowFirstTimeReward is set.
        /// </summary>
        private void onItemAdded(ItemModel itemModel)
        {
            // make sure its an item that can be FirstTimeRewarded.
            if (itemModel.FirstTimeRewardIDs == null || (itemModel.FirstTimeRewardIDs.Length == 0 && !itemModel.ShowFirstTimeReward))
            {
                return;
            }
            
            // Create a collection that will hold all FirstTimeRewarded instance ids so we can group them together when its time to add them to the client inventory.
            FirstTimeItemsCollection ftrCollection = new FirstTimeItemsCollection(itemModel.ID, itemModel.FirstTimeRewardIDs);
            // The collection is stored before any grant is requested so that onItemGranted can
            // match the server replies against it.
            firstTimeItemCollections.Add(ftrCollection);

            /* No FirstTimeRewardID's exist, but we need to display a FTR page, so just request the original item.
             * Antique Book Queue is an example of this.  
             * When a Antique Gift type Zone Key is converted to a Book, its ID never changes.  So there are no FirstTimeRewardID's,
             *     but all of the loot going into the book is a FTR.
             */
            if (itemModel.FirstTimeRewardIDs == null || itemModel.FirstTimeRewardIDs.Length == 0)
            {
                new ShowFirstTimeItemViewCMD(itemModel.ID).Execute();
                return;
            }

            // Grant the demanded FTR items on the server so that instance ids can bet set up accordingly.
            for (int i = 0; i < itemModel.FirstTimeRewardIDs.Length; i++)
            {
                // One grant request is sent per listed ID, so an ID listed twice is requested
                // twice.
                inventoryService.GrantItem(itemModel.FirstTimeRewardIDs[i]);
            }
        }
        
        /// <summary>
        /// Every granted item is checked against every pending collection, so one grant can fill a
        /// slot in several collections in the same call.
        /// </summary>
        private void onItemGranted(RawGrantedItem rawGrantedItem)
        {
            if (firstTimeItemCollections.Count == 0) return;
                
            List<FirstTimeItemsCollection> completedFirstTimeItemCollections = null;
            
            //does this instance id represent a first time reward item
            for (int i = 0; i < firstTimeItemCollections.Count; i++)
            {
                FirstTimeItemsCollection ftrCollection = firstTimeItemCollections[i];
                int idx = Array.IndexOf(ftrCollection.FirstTimeItemIDs, rawGrantedItem.ItemID);
               
                // only set the instance id if its currently null else it is a duplicate id
                if (idx != -1 && string.IsNullOrEmpty(ftrCollection.InstanceIDs[idx]))
                {
                    ftrCollection.NumGranted++;
                    ftrCollection.InstanceIDs[idx] = rawGrantedItem.InstanceID;
                    
                    // check completion
                    if (ftrCollection.NumGranted == ftrCollection.NumUniqueItems)
                    {
                        // The list is created lazily, so grants that complete nothing allocate
                        // nothing.
                        completedFirstTimeItemCollections ??= new List<FirstTimeItemsCollection>();
                        completedFirstTimeItemCollections.Add(ftrCollection);
                    }
                }
            }
            
            // no completed ftr collections
            if (completedFirstTimeItemCollections == null) return;

            // add the items to the client inventory
            for (int i = 0; i < completedFirstTimeItemCollections.Count; i++)
            {
                // add each item to client inventory
                for (int k = 0; k < completedFirstTimeItemCollections[i].FirstTimeItemIDs.Length; k++)
                {
                    // Empty entries in the ID list are skipped rather than looked up in the
                    // catalog.
                    if (string.IsNullOrEmpty(completedFirstTimeItemCollections[i].FirstTimeItemIDs[k])) continue;
                    
                    var item = catalogModel.GetItemByID(completedFirstTimeItemCollections[i].FirstTimeItemIDs[k]);
                    RawGrantedItem newItem = new RawGrantedItem(item.ID, completedFirstTimeItemCollections[i].InstanceIDs[k], 1, 1);
                    // The catalog entry is cloned because InventoryModel throws on models flagged
                    // IsCatalogItem. Each item is added with a count of 1.
                    playerInventoryModel.AddItemFromRawData(item.Clone(), newItem);
                }

                // remove the item from the collection, since its completed and added to client inventory
                firstTimeItemCollections.Remove(completedFirstTimeItemCollections[i]);
                
                // fire event
                new ShowFirstTimeItemViewCMD(completedFirstTimeItemCollections[i].OriginalItemID).Execute();
            } 
        }
    }
}
