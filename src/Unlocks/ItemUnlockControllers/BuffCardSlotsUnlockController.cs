/*
 * Unlocks buff card slot groups and the slots inside them. At construction it registers each
 * unowned group under its unlock condition; for a group the player already owns, it registers each
 * unowned slot in it instead. It then forces every checker to evaluate. When a condition
 * completes, the group or slot is granted through the inventory service. Granting a group then
 * registers that group's slots, so here a slot is registered only once its group is owned. The
 * ItemGranted handler copies each granted group or slot into the player inventory as a new
 * instance, unless that ID is already owned.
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

	public class BuffCardSlotsUnlockController : ItemUnlockControllerBase
    {
        private CatalogModel catalogModel;
		private InventoryModel playerInventorymodel;
        private InventoryService inventoryService;

        public BuffCardSlotsUnlockController(UnlockCheckerBase[] unlockCheckers) : base(unlockCheckers)
        {
            this.catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			this.playerInventorymodel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            this.inventoryService = AppContext.Instance.DependencyContainer.GetRegisteredInstance<InventoryService>();
            this.inventoryService.ItemGranted += this.onSlotOrSlotGroupGranted;

            this.registerUnownedSlotsAndGroups();
        }
        
        void registerUnownedSlotsAndGroups()
        {
            List<ItemModel> allSlotGroupsModels = this.catalogModel.GetAllItemsOfType<BuffCardSlotGroupItemModel>();

            for (int i = 0; i < allSlotGroupsModels.Count; i++)
            {
                // Ownership is checked by catalog ID. A missing group waits on its own condition,
                // while an owned group contributes its missing slots.
                if (this.playerInventorymodel.GetItemByID(allSlotGroupsModels[i].ID) == null)
                {
                    this.registerItemWithUnlocker(allSlotGroupsModels[i]);
                }
                else
                {
                    this.registerUnownedSlotsInOwnedGroup(allSlotGroupsModels[i] as BuffCardSlotGroupItemModel);
                }
            }

            // Conditions that current progress already meets complete now, instead of waiting for
            // the next level or quest event.
            this.forceUnlockChecksOnAll();
        }

        void registerUnownedSlotsInOwnedGroup(BuffCardSlotGroupItemModel ownedSlotGroupItemModel)
        {
            for (int i = 0; i < ownedSlotGroupItemModel.CardSlotIDs.Length; i++)
            {
                if (this.playerInventorymodel.GetItemByID(ownedSlotGroupItemModel.CardSlotIDs[i]) == null)
                {
                    // The slot's model comes from the catalog because the player does not own it
                    // yet. registerItemWithUnlocker skips it if it has no unlock condition.
                    this.registerItemWithUnlocker(this.catalogModel.GetItemByID(ownedSlotGroupItemModel.CardSlotIDs[i]));
                }
            }
        }

        protected override void completeUnlock(UnlockCondition unlockCondition, ItemModel unlockedItem)
        {
            BuffCardSlotGroupItemModel slotGroupItemModel = unlockedItem as BuffCardSlotGroupItemModel;

            if (slotGroupItemModel != null)
            {
                this.inventoryService.GrantItem(slotGroupItemModel.ID);

                // Owning the group makes its slots eligible, so they are registered right after
                // the grant request.
                this.registerUnownedSlotsInOwnedGroup(slotGroupItemModel);
            }
            else
            {
                BuffCardSlotItemModel slotItemModel = unlockedItem as BuffCardSlotItemModel;

                if (slotItemModel != null)
                {
                    this.inventoryService.GrantItem(slotItemModel.ID);
                }
            }

            // Checking again lets slots that were just registered complete in the same pass if
            // their conditions already hold. For example, a group granted at player level 10 can
            // release its slots that need level 5 at once.
            this.forceUnlockChecksOnAll();
        }

        void forceUnlockChecksOnAll()
        {
            foreach (KeyValuePair<UnlockType, UnlockCheckerBase> keyValue in this.unlockTypeToUnlockChecker)
            {
                keyValue.Value.ForceUnlocksCheck();
            }
        }

        void onSlotOrSlotGroupGranted(RawGrantedItem rawGrantedItem)
        {
            ItemModel grantedItemModel = this.catalogModel.GetItemByID(rawGrantedItem.ItemID);
			
            // An item that is already owned is not added a second time.
            if (this.playerInventorymodel.GetItemByID(rawGrantedItem.ItemID) != null)
            {
                return;
            }
			
            BuffCardSlotGroupItemModel slotGroupItemModel = grantedItemModel as BuffCardSlotGroupItemModel;

            if (slotGroupItemModel != null)
            {
                // A new model is filled from the catalog entry, so the inventory holds its own
                // object rather than the catalog's. It takes the granted instance ID before being
                // added.
                BuffCardSlotGroupItemModel buffCardSlotGroupItemModel = new BuffCardSlotGroupItemModel();
                buffCardSlotGroupItemModel.CopyMainDataFrom(slotGroupItemModel);
                buffCardSlotGroupItemModel.InstanceID = rawGrantedItem.InstanceID;
                this.playerInventorymodel.AddItemFromRawData(buffCardSlotGroupItemModel, rawGrantedItem);
            }
            else
            {
                // Granted items of any other type fall through and are ignored.
                // ZoneKeyUnlockController also subscribes to ItemGranted.
                BuffCardSlotItemModel slotItemModel = grantedItemModel as BuffCardSlotItemModel;

                if (slotItemModel != null)
                {
                    BuffCardSlotItemModel buffCardSlotItem = new BuffCardSlotItemModel();
                    buffCardSlotItem.CopyMainDataFrom(slotItemModel);
                    buffCardSlotItem.InstanceID = rawGrantedItem.InstanceID;
                    this.playerInventorymodel.AddItemFromRawData(buffCardSlotItem, rawGrantedItem);
                }
            }
        }
    }
}
