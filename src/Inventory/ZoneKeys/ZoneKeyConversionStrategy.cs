/*
 * Turns a catalog zone key into a player-owned one and carries over gilding data from the player's
 * legacy keys. ConvertItemAndUpdateInventory looks for the key in the player's inventory. If it is
 * there, the method moves straight to the gilding step. If not, it clones the catalog item, adds
 * the clone, and asks the inventory service to grant it, then waits for onItemGranted to pick up
 * the server instance ID. updateGildingData then copies legacy gilding onto the new key and saves
 * it, or finishes at once. The fields hold one conversion in flight, so a second call before the
 * handler fires overwrites them.
 */
using System;
using DIFramework;
using Inventory.Conversion;
using Net.Services.Inventory;

namespace Inventory.ZoneKeys
{
	public class ZoneKeyConversionStrategy : ItemConversionStrategy
	{
		private InventoryService inventoryService;
		private GildingService gildingService;
		private ZoneKeyItemModel newPlayerOwnedZoneKey;
		private CatalogItemToLegacyListPair catalogItemToLegacyListPair;
		private Action onCompleteHandler;

		public ZoneKeyConversionStrategy() : base()
		{
			inventoryService = AppContext.Container.GetRegisteredInstance<InventoryService>();
			gildingService = AppContext.Container.GetRegisteredInstance<GildingService>();
		}

		public override Type Type
		{
			get
			{
				return typeof(ZoneKeyItemModel);
			}
		}

		public override void ConvertItemAndUpdateInventory(CatalogItemToLegacyListPair catalogItemToLegacyListPair, InventoryModel playerInventoryModel, Action onConversionCompleteHandler)
		{
			this.catalogItemToLegacyListPair = catalogItemToLegacyListPair;
			onCompleteHandler = onConversionCompleteHandler;
			// Looks up the key by its catalog ID; the as-cast yields null when the item is absent
			// or is not a ZoneKeyItemModel, which sends the flow into the grant path.
			newPlayerOwnedZoneKey = playerInventoryModel.GetItemByID(catalogItemToLegacyListPair.CatalogItemModel.ID) as ZoneKeyItemModel;

			if(newPlayerOwnedZoneKey != null)
			{
				updateGildingData();
				return;
			}

			newPlayerOwnedZoneKey = catalogItemToLegacyListPair.CatalogItemModel.Clone() as ZoneKeyItemModel;
			newPlayerOwnedZoneKey.IsCatalogItem = false;
			playerInventoryModel.AddItemWithStackCount(newPlayerOwnedZoneKey);
			// Subscribing before GrantItem means the event is still caught if the service raises
			// it during the call.
			inventoryService.ItemGranted += onItemGranted;
			inventoryService.GrantItem(newPlayerOwnedZoneKey.ID);
		}

		private void onItemGranted(RawGrantedItem rawGrantedItem)
		{
			// Grants for other items leave this handler subscribed and keep waiting for the
			// matching ID.
			if(rawGrantedItem.ItemID != newPlayerOwnedZoneKey.ID)
				return;

			inventoryService.ItemGranted -= onItemGranted;
			// The gilding save below is keyed by InstanceID, so it must be set before
			// updateGildingData runs.
			newPlayerOwnedZoneKey.InstanceID = rawGrantedItem.InstanceID;
			updateGildingData();
		}

		private string getLegacyGildingData()
		{
			// Returns the first non-empty gilding string in list order; for legacy data [null,
			// "A", "B"] the result is "A". It returns null when none is set.
			for(int i = 0; i < catalogItemToLegacyListPair.PlayerOwnedLegacyItems.Count; i++)
			{
				ZoneKeyItemModel legacyItem = catalogItemToLegacyListPair.PlayerOwnedLegacyItems[i] as ZoneKeyItemModel;

				if(string.IsNullOrEmpty(legacyItem.RawGildingData) == false)
					return legacyItem.RawGildingData;
			}

			return null;
		}

		private void updateGildingData()
		{
			string legacyGildingData = getLegacyGildingData();

			// Gilding already present on the new key is kept, and with nothing to copy the
			// conversion completes without a server call.
			if(string.IsNullOrEmpty(newPlayerOwnedZoneKey.RawGildingData) == false || string.IsNullOrEmpty(legacyGildingData) == true)
			{
				onCompleteHandler();
				return;
			}

			newPlayerOwnedZoneKey.RawGildingData = legacyGildingData;
			// Completion waits for the save event, which unsubscribes itself in
			// onGildingDataSaved.
			gildingService.GildingDataSaved += onGildingDataSaved;
			gildingService.UpdateGildingData(newPlayerOwnedZoneKey.InstanceID, newPlayerOwnedZoneKey.RawGildingData, 0);
		}

		private void onGildingDataSaved()
		{
			gildingService.GildingDataSaved -= onGildingDataSaved;
			onCompleteHandler();
		}
	}
}
