/*
 * Restores equipped cards: for each card slot in the player inventory whose stored card ID is not
 * the empty marker, it looks up the card, attaches it to the slot and applies its buff. Slots
 * pointing to an ID missing from the inventory are skipped.
 */
using DIFramework;
using Player;

namespace Inventory.BuffCards.Commands
{
    public class InitEquippedCardsAndBuffs
    {
        private PlayerModel playerModel;

        public InitEquippedCardsAndBuffs()
        {
            playerModel = AppContext.Instance.DependencyContainer.GetRegisteredInstance<PlayerModel>();
        }

        public void Execute()
        {
            System.Collections.Generic.List<ItemModel> cardSlotItems = playerModel.InventoryModel.GetAllItemsOfType<BuffCardSlotItemModel>();

            if (cardSlotItems != null)
            {
                for (int i = 0; i < cardSlotItems.Count; i++)
                {
                    BuffCardSlotItemModel cardItem = (BuffCardSlotItemModel)cardSlotItems[i];
                    if (cardItem.ActiveCardID != "-1")
                    {
                        BuffCardItemModel equippedCardItemModel = (BuffCardItemModel)playerModel.InventoryModel.GetItemByID(cardItem.ActiveCardID);

                        if (equippedCardItemModel == null)
                        {
                            continue;
                        }

                        // Attaching first lets the slot pass its target zone IDs to the card's
                        // buff before the buff is applied.
                        cardItem.CardItemModel = equippedCardItemModel;

                        new EquipCardBuffCMD(equippedCardItemModel).Execute();
                    }
                }
            }
        }
    }
}
