/*
 * Replaces the player's buff cards that have an upgraded version listed in
 * CardUpgradeDictionary.CARD_TO_UPGRADED_CARD. An old card's count is added to the upgraded card
 * if the player already owns it; otherwise the count is summed under the upgraded ID. The old
 * cards are then removed, and each missing upgraded card is requested from InventoryService.
 * onComplete runs once every grant has come back through ItemGranted, or straight from Execute
 * when nothing needs granting.
 */
using System.Collections.Generic;
using Inventory;
using Net.Services.Inventory;
using DIFramework;
using Inventory.BuffCards;

namespace CardCollection.Commands
{
    public class ConvertPlayersInventoryCMD
    {
        private InventoryModel inventoryModel;
        private CatalogModel catalogModel;
        private InventoryService inventoryService;

        private System.Action onComplete;
        /// <summary>
        /// Keyed by upgraded card ID, with the total stacked count to carry over; its size is also
        /// the number of grants to wait for.
        /// </summary>
        Dictionary<string, int> playerMissingItems = new Dictionary<string, int>(); // when items are missing from the inventory model, but need to be added

        /// <summary>
        /// Grants handled so far; completion fires when this reaches playerMissingItems.Count.
        /// </summary>
        private int upgradedMissingCardCount;

        public ConvertPlayersInventoryCMD(System.Action onComplete, InventoryModel inventoryModel)
        {
            this.onComplete = onComplete;
            this.inventoryModel = inventoryModel;

            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
            inventoryService = AppContext.Container.GetRegisteredInstance<InventoryService>();
        }

        public void Execute()
        {
            List<ItemModel> playerCards = inventoryModel.GetAllItemsOfType<BuffCardItemModel>();

            // A null result is treated as having no buff cards, so the command finishes at once.
            if (playerCards == null)
            {
                onComplete();
                return;
            }

            // Old cards are collected first and removed only after the scan ends, so the scan
            // never walks an inventory it is changing.
            List<ItemModel> cardsToRemove = new List<ItemModel>();

            // convert player's owned cards into upgraded versions
            for (int i = 0; i < playerCards.Count; i++)
            {
                ItemModel currentCard = playerCards[i];

                if (CardUpgradeDictionary.CARD_TO_UPGRADED_CARD.ContainsKey(currentCard.ID))
                {
                    cardsToRemove.Add(currentCard);

                    string upgradedCardID = CardUpgradeDictionary.CARD_TO_UPGRADED_CARD[currentCard.ID];
                    ItemModel upgradedCard = inventoryModel.GetItemByID(upgradedCardID);

                    // player already has this card, just add old one to the card count
                    if (upgradedCard != null)
                    {
                        upgradedCard.StackedCount += currentCard.StackedCount;
                    }
                    else
                    {
                        // player has multiple old versions of the same card, need to add all of it to the count
                        if (playerMissingItems.ContainsKey(upgradedCardID))
                        {
                            // For example, two old cards with counts 3 and 2 that map to the same
                            // missing upgrade make one entry of 5, and so one grant.
                            playerMissingItems[upgradedCardID] += currentCard.StackedCount;
                        }
                        else // first instance of the missing card
                        {
                            playerMissingItems.Add(upgradedCardID, currentCard.StackedCount);
                        }
                    }
                }
            }

            //remove old cards from inventory
            for (int i = 0; i < cardsToRemove.Count; i++)
            {
                inventoryModel.RemoveItem(cardsToRemove[i], true);
            }

            if (playerMissingItems.Count > 0)
            {
                // The handler is subscribed before any GrantItem call, so a grant that is answered
                // immediately is still counted.
                inventoryService.ItemGranted += OnInventoryItemGranted;

                foreach (var item in playerMissingItems)
                {
                    inventoryService.GrantItem(item.Key);
                }
            }
            else
            {
                onComplete();
            }
        }

        private void OnInventoryItemGranted(RawGrantedItem rawGrantedItem)
        {
            // The granted item is built from a clone of the catalog entry, given the granted
            // instance ID, and its uses increment is set to the summed old-card total, for example
            // 5 in the case above.
            ItemModel finalItemModel = catalogModel.GetItemByID(rawGrantedItem.ItemID).Clone();
            finalItemModel.InstanceID = rawGrantedItem.InstanceID;
            rawGrantedItem.UsesIncrementedBy = playerMissingItems[rawGrantedItem.ItemID];

            inventoryModel.AddItemFromRawData(finalItemModel, rawGrantedItem);

            upgradedMissingCardCount++;

            // The handler unsubscribes only after the last expected grant and then reports
            // completion once.
            if (upgradedMissingCardCount == playerMissingItems.Count)
            {
                inventoryService.ItemGranted -= OnInventoryItemGranted;
                onComplete();
            }
        }
    }
}
