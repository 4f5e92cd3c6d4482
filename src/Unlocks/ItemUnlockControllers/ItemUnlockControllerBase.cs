/*
 * Base for controllers that grant items once their unlock conditions are met. It keys each given
 * checker by its UnlockType and listens to that checker's UnlocksCompleted event. A subclass
 * registers items: each item's condition is filed with the matching checker and mapped back to the
 * item. When a checker reports completed conditions, each mapping is removed, and completeUnlock
 * runs unless the player already owns the item.
 */
namespace Unlocks.ItemUnlockControllers
{
	using System;
	using System.Collections.Generic;
	using DIFramework;
	using AppContext = DIFramework.AppContext;
	using Inventory;
	using Inventory.BuffCards;
	using Net.Services.Inventory;
	using global::Player;
	using Quests;
	using SaveGame;

	public abstract class ItemUnlockControllerBase
	{
		protected InventoryModel playerInventoryModel;

		protected Dictionary<UnlockCondition, ItemModel> unlockConditionToItemModels = new Dictionary<UnlockCondition, ItemModel>();
		protected Dictionary<UnlockType, UnlockCheckerBase> unlockTypeToUnlockChecker = new Dictionary<UnlockType, UnlockCheckerBase>();

		public ItemUnlockControllerBase(UnlockCheckerBase[] unlockCheckers)
		{
			this.playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
			
            for (int i = 0; i < unlockCheckers.Length; i++)
            {
                this.registerUnlockChecker(unlockCheckers[i]);
            }
		}

		void registerUnlockChecker(UnlockCheckerBase unlockChecker)
		{
			// Two checkers for one UnlockType would make routing ambiguous, so a duplicate throws
			// and aborts construction.
			if (this.unlockTypeToUnlockChecker.ContainsKey(unlockChecker.UnlockType))
			{
				throw new Exception("UnlockChecker for type: " + unlockChecker.UnlockType + " already registered.");
			}

			this.unlockTypeToUnlockChecker.Add(unlockChecker.UnlockType, unlockChecker);
			unlockChecker.UnlocksCompleted += this.onUnlocksCompleted;
		}

		protected void registerItemWithUnlocker(ItemModel itemModel)
		{
			// An item without a condition is never registered, so this controller cannot unlock
			// it.
			if (itemModel.UnlockCondition == null)
			{
				return;
			}

			if (!this.unlockTypeToUnlockChecker.ContainsKey(itemModel.UnlockCondition.UnlockType))
			{
				// A condition type with no checker is logged and skipped, so that item can never
				// unlock through this controller.
				UnityEngine.Debug.LogWarning("Unhandled UnlockCondition: " + itemModel.UnlockCondition.UnlockType + " for itemID: " + itemModel.ID + ". Ignoring.");
				return;
			}

			this.unlockTypeToUnlockChecker[itemModel.UnlockCondition.UnlockType].RegisterUnlockCondition(itemModel.UnlockCondition);
			// Dictionary.Add throws if the same condition object is registered twice.
			this.unlockConditionToItemModels.Add(itemModel.UnlockCondition, itemModel);
		}

        void onUnlocksCompleted(List<UnlockCondition> completedUnlocks)
        {
            for (int i = 0; i < completedUnlocks.Count; i++)
            {
                UnlockCondition completedUnlockCondition = completedUnlocks[i];
                // The indexer throws KeyNotFoundException for a condition this controller did not
                // register.
                ItemModel unlockItemModel = this.unlockConditionToItemModels[completedUnlockCondition];
                this.unlockConditionToItemModels.Remove(completedUnlockCondition);
                
                // The mapping is already gone at this point, so an item that is already owned is
                // skipped and never checked again.
                if (this.playerInventoryModel.GetItemByID(unlockItemModel.ID) != null)
                {
                    continue;
                }
                
                this.completeUnlock(completedUnlockCondition, unlockItemModel);
            }
        }

		protected abstract void completeUnlock(UnlockCondition unlockCondition, ItemModel unlockedItem);
	}
}
