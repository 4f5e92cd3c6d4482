/*
 * Builds and registers a new PlayerModel, then loads the player's data through a chain of
 * asynchronous steps, each started from the previous step's callback. The steps are: fetch the
 * inventory, convert its cards, remove upgraded cards from the catalog, then prepare buff-card
 * slots, fill in item details and localize and attach the inventory. Next come legacy item
 * conversion, guildian watching, buff cards, first-time items, star points and atlases, dailies
 * progress, and finally the ad-watch data. Only then is the completion handler called with the
 * model.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using Net.Services.Inventory;
using UnityEngine;

namespace Player.Commands
{
	public class LoadPlayerDataCMD
	{
		private const string EXPLORER_ID = "g0";
		private const string FIRST_TIME_ITEMS_BUNDLE_ID = "first_time_items";

		private Action<PlayerModel> onCompleteHandler;
		private InventoryService inventoryService;
		private PlayerModel playerModel;
		private Inventory.CatalogModel catalogModel;
		private Inventory.Localization.ItemLocalizationController itemLocalizationController;
		private Net.Services.AdWatch.AdWatchSaveDataService adWatchSaveDataService;
		private string firstZoneKeyID;
		private Inventory.InventoryModel inventoryModel;
		private int numFirstTimeItemsToGrant;

		public LoadPlayerDataCMD(Action<PlayerModel> onCompleteHandler)
		{
			this.onCompleteHandler = onCompleteHandler;

			inventoryService = AppContext.Instance.DependencyContainer.GetRegisteredInstance<InventoryService>();
			catalogModel = AppContext.Container.GetRegisteredInstance<Inventory.CatalogModel>();
			itemLocalizationController = AppContext.Container.GetRegisteredInstance<Inventory.Localization.ItemLocalizationController>();
			adWatchSaveDataService = AppContext.Container.GetRegisteredInstance<Net.Services.AdWatch.AdWatchSaveDataService>();

			// Counts the bundle's item IDs other than the bundle's own. onFirstTimeItemGranted
			// counts this down as grants arrive. Assumes the catalog holds this ID as a
			// BundleItemModel.
			Inventory.Bundle.BundleItemModel firstTimeItems = catalogModel.GetItemByID(FIRST_TIME_ITEMS_BUNDLE_ID) as Inventory.Bundle.BundleItemModel;
			for(int i = 0; i < firstTimeItems.ItemIDs.Length; i++)
			{
				if(firstTimeItems.ItemIDs[i] != FIRST_TIME_ITEMS_BUNDLE_ID)
					this.numFirstTimeItemsToGrant++;
			}
		}

		public void Execute()
		{
			playerModel = new PlayerModel();
			// Registered before any loading starts, so the container holds this instance for the
			// rest of the chain.
			AppContext.Instance.DependencyContainer.RegisterInstance<PlayerModel>(playerModel);

			inventoryService.InventoryReceived += onInventoryReceived;
			inventoryService.GetInventory();
		}

		private void onInventoryReceived(Inventory.InventoryModel inventoryModel)
		{
			// Unsubscribes first, so this command reacts to only one inventory response.
			inventoryService.InventoryReceived -= onInventoryReceived;

			this.inventoryModel = inventoryModel;

			// Upgrade inventory cards
			new CardCollection.Commands.ConvertPlayersInventoryCMD(onCardUpgradeComplete, inventoryModel).Execute();
		}

		private void onCardUpgradeComplete() 
		{
			// Remove ugpraded cards from catalog
			new CardCollection.Commands.RemoveUpdatedCardsFromCatalogCMD(onCatalogUpdateComplete).Execute();
		}

		private void onCatalogUpdateComplete()
		{
			// Setup buff card slot groups with and empty card slots.
			new Inventory.BuffCards.Commands.SetupBuffCardSlotGroupsCMD().Execute();

			// Setup inventory item instances using catalog item models
			new Inventory.Commands.UpdateInvItemDetailsFromCatalogCMD(inventoryModel).Execute();

			// Localize item models
			itemLocalizationController.LocalizeItemModels(inventoryModel.AllItems);

			// Cache the inventory into player model.
			playerModel.InventoryModel = this.inventoryModel;

			// Convert any legacy items
			new Inventory.Commands.ConvertLegacyItemsCMD(onLegacyItemConversionCompleted).Execute();
		}

		private void onLegacyItemConversionCompleted()
		{
			// Begin watching for player-earned guildians
			Inventory.Cards.Guildians.PlayerEarnedNewGuildianController playerEarnedNewGuildianController = AppContext.Container.GetRegisteredInstance<Inventory.Cards.Guildians.PlayerEarnedNewGuildianController>();
			playerEarnedNewGuildianController.StartInventoryWatch(inventoryModel);

			// Initialize buff cards.
			// > Has to be done before buff application to avoid buff cards giving you incorrect amounts.
			new Inventory.BuffCards.Commands.InitEquippedCardsAndBuffs().Execute();

			// Check for first time player items
			enforceFirstTimeUserItems(inventoryModel);

			// Update Guildian Star Points Spent (Game currency spanning new guildian owned)
			calcSpentStarPointsFromOwnedGuildians(inventoryModel);

			// Update TexAtlases for Guildians
			setupGuildianTexAtlases(inventoryModel);

			// Load dailies progress
			new Dailies.Commands.LoadDailiesProgressCMD(onDailiesProgressLoaded).Execute();
		}

		private void onDailiesProgressLoaded()
		{
			this.adWatchSaveDataService.GetPlayerAdWatchDataModel(onAdWatchDataReceived);
		}

		private void onAdWatchDataReceived(AdWatchDataModel adWatchDataModel)
		{
			this.playerModel.AdWatchDataModel = adWatchDataModel;

			this.onCompleteHandler.Invoke(this.playerModel);
		}

		private void calcSpentStarPointsFromOwnedGuildians(Inventory.InventoryModel inventoryModel)
		{
			// Adds onto StarPointsCurrencySpent rather than resetting it, so the total includes
			// any value the inventory model already held.
			List<Inventory.ItemModel> currentGuildiansItemModelsList = inventoryModel.GetAllItemsOfType<Inventory.Guildians.GuildianItemModel>();
			for(int i = 0; i < currentGuildiansItemModelsList.Count; i++)
			{
				Inventory.Guildians.GuildianItemModel guildianItemModel = currentGuildiansItemModelsList[i] as Inventory.Guildians.GuildianItemModel;
				inventoryModel.StarPointsCurrencySpent += guildianItemModel.StarPointsModel.GetTotalNumStarPointsSpent();
			}
		}

		private void setupGuildianTexAtlases(Inventory.InventoryModel inventoryModel)
		{
			List<Inventory.ItemModel> guildiansItemModelsList = inventoryModel.GetAllItemsOfType<Inventory.Guildians.GuildianItemModel>();
			for(int i = 0; i < guildiansItemModelsList.Count; i++)
			{
				Inventory.Guildians.GuildianItemModel guildianItemModel = guildiansItemModelsList[i] as Inventory.Guildians.GuildianItemModel;
				// Only guildians whose zero-based ascension state is above 0 get an atlas update.
				if(guildianItemModel.StarPointsModel.GetZeroBasedAscensionState() > 0)
				{
					new GuildianRuins.Commands.UpdateGuildianTexAtlasCMD(guildianItemModel.GuildianType, guildianItemModel.StarPointsModel.GetZeroBasedAscensionState()).Execute();
				}
			}
		}

		private void enforceFirstTimeUserItems(Inventory.InventoryModel inventoryModel)
		{
			// The first-zone key is the catalog zone key whose ZoneIndex is 0. Its ID is kept in a
			// field because onFirstTimeItemGranted compares against it later.
			List<Inventory.ItemModel> zoneKeyCatalogItemModelsList = catalogModel.GetAllItemsOfType<Inventory.ZoneKeys.ZoneKeyItemModel>();
			for(int i = 0; i < zoneKeyCatalogItemModelsList.Count; i++)
			{
				if((zoneKeyCatalogItemModelsList[i] as Inventory.ZoneKeys.ZoneKeyItemModel).ZoneIndex == 0)
				{
					firstZoneKeyID = zoneKeyCatalogItemModelsList[i].ID;
					break;
				}
			}
				
			// Not owning the first-zone key is what triggers the first-time items. The zone key
			// and explorer are added at once as local clones, then the server grants the bundle,
			// and the returned instance IDs are copied onto those clones as they arrive.
			if(inventoryModel.GetItemByID(firstZoneKeyID) == null)
			{
				inventoryModel.AddSingleItem(catalogModel.GetItemByID(firstZoneKeyID).Clone());
				inventoryModel.AddSingleItem(catalogModel.GetItemByID(EXPLORER_ID).Clone());

				inventoryService.ItemGranted += onFirstTimeItemGranted;
				inventoryService.GrantItem(FIRST_TIME_ITEMS_BUNDLE_ID);

				Debug.LogWarning("Firt Time User items enforced ("+FIRST_TIME_ITEMS_BUNDLE_ID+").");
			}
		}

		private void onFirstTimeItemGranted(RawGrantedItem rawGrantedItem)
		{
			// Grants of any other item ID are ignored and leave the counter unchanged.
			if(rawGrantedItem.ItemID != EXPLORER_ID && rawGrantedItem.ItemID != firstZoneKeyID)
				return;

			// Gives the locally added clone the server's instance ID.
			playerModel.InventoryModel.GetItemByID(rawGrantedItem.ItemID).InstanceID = rawGrantedItem.InstanceID;

			this.numFirstTimeItemsToGrant--;

			// The subscription is dropped once the counter reaches zero.
			if(this.numFirstTimeItemsToGrant == 0)
			{
				inventoryService.ItemGranted -= onFirstTimeItemGranted;	
			}
		}
	}
}
