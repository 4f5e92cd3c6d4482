/*
 * Turns a purchase into a list of PurchasedItem entries and hands it to the completion callback.
 * With a purchase result, each returned item instance is mapped directly. Without one, the catalog
 * item is walked recursively through nested bundles, and entries already in the local inventory
 * are used as they are. Any IDs that are still unknown trigger one inventory fetch, and its reply
 * fills in their instance IDs before the callback runs.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using DIFramework;
using Net.Services.Inventory;
using Inventory;
using Inventory.Bundle;

namespace UI.Store.Commands
{
	public class ResolvePurchasedItemsCMD
	{
		/// <summary>
		/// Catalog IDs that parseNewItems could not find in the local inventory and that must be
		/// read from a fetched inventory.
		/// </summary>
		private List<string> newItemIDs = new List<string>();

		private List<PurchasedItem> purchasedItems = new List<PurchasedItem>();

		private PurchaseItemResult purchaseItemResult;

		private string purchasedItemID;

		private Action<List<PurchasedItem>> onCompleteHandler;

		private InventoryService inventoryService;

		private InventoryModel playerInventoryModel;

		private CatalogModel catalogModel;

		public ResolvePurchasedItemsCMD(PurchaseItemResult purchaseItemResult, string purchasedItemID, Action<List<PurchasedItem>> onCompleteHandler)
		{
			this.purchaseItemResult = purchaseItemResult;
			this.purchasedItemID = purchasedItemID;
			this.onCompleteHandler = onCompleteHandler;
			inventoryService = AppContext.Container.GetRegisteredInstance<InventoryService>();
			playerInventoryModel = AppContext.Container.GetRegisteredInstance<global::Player.PlayerModel>().InventoryModel;
			catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
		}

		public void Execute()
		{
			purchasedItems = new List<PurchasedItem>();
			if (purchaseItemResult == null)
			{
				determineNewItems();
			}
			else
			{
				for (int i = 0; i < purchaseItemResult.Items.Count; i++)
				{
					ItemInstance itemInstance = purchaseItemResult.Items[i];
					// Missing counts default to 1, matching every entry built without a purchase
					// result.
					int usesIncrementedBy = itemInstance.UsesIncrementedBy ?? 1;
					int remainingUses = itemInstance.RemainingUses ?? 1;
					purchasedItems.Add(new PurchasedItem(itemInstance.ItemId, itemInstance.ItemInstanceId, usesIncrementedBy, remainingUses));
				}
				onCompleteHandler(purchasedItems);
			}
		}

		private void determineNewItems()
		{
			ItemModel itemModel = catalogModel.GetItemByID(purchasedItemID);
			parseNewItems(itemModel);
			// When every entry was found locally, the callback runs synchronously with no fetch.
			if (newItemIDs.Count == 0)
			{
				onCompleteHandler(purchasedItems);
			}
			else
            {
                // Subscribing before GetInventory means a reply raised during that call is still
                // caught.
                inventoryService.InventoryReceived += onInventoryReceived;
                inventoryService.GetInventory();
			}
		}

		private void parseNewItems(ItemModel itemModel)
		{
			BundleItemModel bundleItemModel = itemModel as BundleItemModel;
			if (bundleItemModel != null)
			{
				// The bundle itself is listed with an empty instance ID so CompletePurchaseCMD
				// credits its currencies, and then each contained ID is parsed; for a bundle
				// holding owned item A and unowned item B the list becomes bundle, A, while B
				// waits in newItemIDs.
				purchasedItems.Add(new PurchasedItem(itemModel.ID, string.Empty, 1, 1));
				for (int i = 0; i < bundleItemModel.ItemIDs.Length; i++)
				{
					parseNewItems(catalogModel.GetItemByID(bundleItemModel.ItemIDs[i]));
				}
			}
			else
			{
				ItemModel itemByID = playerInventoryModel.GetItemByID(itemModel.ID);
				if (itemByID != null)
				{
					purchasedItems.Add(new PurchasedItem(itemByID.ID, itemByID.InstanceID, 1, 1));
				}
				else
				{
					newItemIDs.Add(itemModel.ID);
				}
			}
		}

		private void onInventoryReceived(InventoryModel inventoryModel)
		{
            // Unsubscribes first so that later inventory replies neither append to this list nor
            // call the handler again.
            inventoryService.InventoryReceived -= onInventoryReceived;
			for (int i = 0; i < newItemIDs.Count; i++)
			{
				ItemModel itemByID = inventoryModel.GetItemByID(newItemIDs[i]);
				purchasedItems.Add(new PurchasedItem(itemByID.ID, itemByID.InstanceID, 1, 1));
			}
			onCompleteHandler(purchasedItems);
		}
	}
}
