/*
 * Grants zone keys once their unlock conditions are met and handles each key grant. At
 * construction it registers every key the player lacks and forces all checkers to evaluate. For
 * each granted key it sends a ZoneUnlocked analytics event and adds a cloned key, carrying the
 * granted instance ID, to the inventory. If the key's zone is an event zone, it waits for that
 * zone's model to be added to the world model, then builds the zone with the Minimum build type
 * and saves the game.
 */
namespace Unlocks.ItemUnlockControllers
{
	using System.Collections.Generic;
	using DIFramework;
	using GuildQuestAnalytics;
	using Inventory;
	using Inventory.ZoneKeys;
	using Net.Services.Inventory;
	using SaveGame;
	using World;
	using World.Commands;
	using World.Zones;

	public class ZoneKeyUnlockController : ItemUnlockControllerBase
	{
		private CatalogModel catalogModel;
		private InventoryService inventoryService;
		private AnalyticsController analyticsController;
		private WorldModel worldModel;
		private SaveGameController saveGameController;
		
		private int unlockedZoneIdex;

		public ZoneKeyUnlockController(UnlockCheckerBase[] unlockCheckers) : base(unlockCheckers)
		{
			this.catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			this.inventoryService = AppContext.Instance.DependencyContainer.GetRegisteredInstance<InventoryService>();
			this.analyticsController = AppContext.Container.GetRegisteredInstance<AnalyticsController>();
			this.worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
			this.saveGameController = AppContext.Container.GetRegisteredInstance<SaveGameController>();

			this.inventoryService.ItemGranted += this.onZoneKeyGranted;

			this.registerUnownedZoneKeys();
		}

		void registerUnownedZoneKeys()
		{
			List<ItemModel> allKeyModels = this.catalogModel.GetAllItemsOfType<ZoneKeyItemModel>();

			for (int i = 0; i < allKeyModels.Count; i++)
			{
				if (this.playerInventoryModel.GetItemByID(allKeyModels[i].ID) == null)
				{
					this.registerItemWithUnlocker(allKeyModels[i]);
				}
			}

			this.forceUnlockChecksOnAll();
		}

		protected override void completeUnlock(UnlockCondition unlockCondition, ItemModel unlockedItem)
		{
			ZoneKeyItemModel keyItemModel = unlockedItem as ZoneKeyItemModel;

			if (keyItemModel != null)
			{
				// The key is only requested from the inventory service here. onZoneKeyGranted is
				// what adds it to the player inventory.
				this.inventoryService.GrantItem(keyItemModel.ID);
			}
		}
		
		void onZoneKeyGranted(RawGrantedItem rawGrantedItem)
		{
			// Every inventory grant reaches this handler. Items that are not zone keys return
			// here.
			ZoneKeyItemModel zoneKeyItemModel = this.catalogModel.GetItemByID(rawGrantedItem.ItemID) as ZoneKeyItemModel;

			if (zoneKeyItemModel == null)
			{
				return;
			}

			AnalyticEvent zoneUnlockedEvent = new AnalyticEvent("ZoneUnlocked");
			zoneUnlockedEvent.AddInformation("ZoneIndex", zoneKeyItemModel.ZoneIndex);
			this.analyticsController.SendMessage(zoneUnlockedEvent);

			int zoneIndex = zoneKeyItemModel.ZoneIndex;
			// The zone ID is built from the key's index, so key index 3 looks up "zone3".
			if (worldModel.GetZoneModelByID("zone" + zoneIndex).IsEventZone)
			{
				// The index is stored so that OnZoneModelAdded can recognise the matching zone
				// when it is added later.
				this.unlockedZoneIdex = zoneIndex;
				worldModel.ZoneModelAdded += this.OnZoneModelAdded;
			}
			
			ZoneKeyItemModel zoneKeyItem = zoneKeyItemModel.Clone() as ZoneKeyItemModel;
			zoneKeyItem.InstanceID = rawGrantedItem.InstanceID;
			this.playerInventoryModel.AddItemFromRawData(zoneKeyItem, rawGrantedItem);
		}

		void OnZoneModelAdded(ZoneModel zoneModel)
		{
			// Additions of other zones are ignored. The handler detaches after the match, so the
			// build and the save happen once per subscription.
			if (this.unlockedZoneIdex == zoneModel.GetZoneIndexFromID())
			{
				this.worldModel.ZoneModelAdded -= this.OnZoneModelAdded;
				new BuildEventZoneCMD(zoneModel, EventZoneBuildType.Minimum).Execute();
				this.saveGameController.SaveGame();
			}
		}

		void forceUnlockChecksOnAll()
		{
			foreach (KeyValuePair<UnlockType, UnlockCheckerBase> keyValue in this.unlockTypeToUnlockChecker)
			{
				keyValue.Value.ForceUnlocksCheck();
			}
		}
	}
}
