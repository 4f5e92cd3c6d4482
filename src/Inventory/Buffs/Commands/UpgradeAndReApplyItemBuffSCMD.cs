/*
 * Changes the level of an item's buff. When that buff is currently active, it is removed before
 * the change and applied again after, so the collection re-adds it at its new level. An inactive
 * buff only gets its level updated.
 */
using Player;
using DIFramework;

namespace Inventory.Buffs.Commands
{
    public static class UpgradeAndReApplyItemBuffSCMD
    {
        public static void Execute(ItemModel itemModelWithBuff, int newZeroBasedLevel)
        {
            ActiveItemBuffsCollection activeItemBuffsCollection = AppContext.Container.GetRegisteredInstance<PlayerModel>().ActiveItemBuffsCollection;

            bool wasBuffApplied = activeItemBuffsCollection.IsBuffAppliedFromItem(itemModelWithBuff);
            if (wasBuffApplied)
            {
                activeItemBuffsCollection.RemoveBuffByItemID(itemModelWithBuff.ID);
            }

            itemModelWithBuff.BuffModel.Level_ZeroBased = newZeroBasedLevel;

            if (wasBuffApplied)
            {
                activeItemBuffsCollection.ApplyBuffFromItem(itemModelWithBuff);
            }
        }
    }
}
