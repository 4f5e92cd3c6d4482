/*
 * Holds a buff card item model together with the level that card now has after an upgrade.
 */
using DIFramework;
using Inventory.BuffCards;

namespace CardCollection
{
    public class CardUpgradedEvent
    {
        public BuffCardItemModel BuffCardItemModel;
        public int NewLevel;

        public CardUpgradedEvent(BuffCardItemModel buffCardItemModel, int newLevel)
        {
            BuffCardItemModel = buffCardItemModel;
            NewLevel = newLevel;
        }
    }
}
