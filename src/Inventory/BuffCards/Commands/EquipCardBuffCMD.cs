/*
 * Applies a card's buff to the player's active item buffs, fetching the player model from the DI
 * container at construction.
 */
using DIFramework;
using Player;

namespace Inventory.BuffCards.Commands
{
    public class EquipCardBuffCMD
    {
        private BuffCardItemModel cardItemModel;
        private PlayerModel playerModel;

        public EquipCardBuffCMD(BuffCardItemModel cardItemModel)
        {
            this.cardItemModel = cardItemModel;
            playerModel = AppContext.Instance.DependencyContainer.GetRegisteredInstance<PlayerModel>();
        }

        public void Execute()
        {
            playerModel.ActiveItemBuffsCollection.ApplyBuffFromItem(cardItemModel);
        }
    }
}
