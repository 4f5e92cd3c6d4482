/*
 * Removes the buff a card granted from the player's active item buffs and logs the card name.
 * Removal goes by the card's item ID, not by the card object.
 */
using DIFramework;
using Player;
using UnityEngine;

namespace Inventory.BuffCards.Commands
{
    public class UnequipCardBuffCMD
    {
        private BuffCardItemModel cardItemModel;
        private PlayerModel playerModel;

        public UnequipCardBuffCMD(BuffCardItemModel cardItemModel)
        {
            this.cardItemModel = cardItemModel;
            playerModel = AppContext.Instance.DependencyContainer.GetRegisteredInstance<PlayerModel>();
        }

        public void Execute()
        {
            playerModel.ActiveItemBuffsCollection.RemoveBuffByItemID(cardItemModel.ID);
            Debug.Log("Unequipped buff from card: " + cardItemModel.Name);
        }
    }
}
