/*
 * Finishes a store purchase on the client by working out what was bought, applying it to the local
 * player models and then building the purchase summary. Execute hands off to
 * ResolvePurchasedItemsCMD, and its callback does the rest of the work. That callback credits
 * bundle currencies and XP, adds other items to the inventory merged by ID, deducts the gem price
 * and may save. It then counts the meshes it will spawn and starts one spawn per positive currency
 * total and per merged item. Each spawn callback adds a summary row and increments a counter, and
 * the summary view is activated when the counter reaches that count.
 */
using Currency;
using Currency.Commands;
using DIFramework;
using Inventory;
using Inventory.Bundle;
using Inventory.Commands;
using Player;
using SaveGame;
using System;
using System.Collections.Generic;
using UI.Store;
using UnityEngine;
using Utils;

namespace UI.Store.Commands
{
	public class CompletePurchaseCMD
	{
		/// <summary>
		/// Joined between an item's name and its merged count, so three of one item show as "Name
		/// x3".
		/// </summary>
		private const string STACKED_COUNT_SYMBOL = " x";

		private Platforms.PlatformStore.CatalogStoreItem purchasedPlayfabCatalogItem;

		private string purchasedItemID;

		private PlayFab.ClientModels.PurchaseItemResult purchItemResult;

		private StoreUIView storeUIView;

		private CatalogModel catalogModel;

		private InventoryModel playerInventoryModel;

		private PlayerLevelModel playerLevelModel;

		private SaveGameController saveGameController;

		/// <summary>
		/// These four totals accumulate across every bundle in one purchase and feed both the spawn
		/// count and the amounts shown on currency rows.
		/// </summary>
		private double totalGemsPurchased;

		private double totalXPBoostPurchased;

		private double totalGoldPurchased;

		private double totalStarPointsPurchased;

		/// <summary>
		/// Set in full before any spawn starts and compared with numViewsSpawned after each spawn
		/// callback.
		/// </summary>
		private int numViewsToSpawn;

		private int numViewsSpawned;

		public CompletePurchaseCMD(Platforms.PlatformStore.CatalogStoreItem purchasedPlayfabCatalogItem, string purchasedItemID, PlayFab.ClientModels.PurchaseItemResult purchItemResult, StoreUIView storeUIView)
		{
			this.purchasedPlayfabCatalogItem = purchasedPlayfabCatalogItem;
			this.purchasedItemID = purchasedItemID;
			this.purchItemResult = purchItemResult;
			this.storeUIView = storeUIView;
			catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
			playerLevelModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().PlayerLevelModel;
			saveGameController = AppContext.Container.GetRegisteredInstance<SaveGameController>();
		}

		public void Execute()
		{
			new ResolvePurchasedItemsCMD(purchItemResult, purchasedItemID, onPurchasedItemsResolved).Execute();
		}

		private void onPurchasedItemsResolved(List<PurchasedItem> purchasedItems)
		{
			Dictionary<string, ItemModel> dictionary = new Dictionary<string, ItemModel>();
			for (int i = 0; i < purchasedItems.Count; i++)
			{
				// Bundles add currencies and XP directly; every other catalog item becomes an
				// inventory entry carrying the purchased instance ID.
				ItemModel itemByID = catalogModel.GetItemByID(purchasedItems[i].ID);
				if (itemByID is BundleItemModel)
				{
					BundleItemModel bundleItemModel = (BundleItemModel)itemByID;
					playerInventoryModel.GemsCurrencyAmount = playerInventoryModel.GemsCurrencyAmount + bundleItemModel.GemAmount;
					totalGemsPurchased += bundleItemModel.GemAmount;
					playerLevelModel.AddExperience((double)bundleItemModel.XpBoostAmount);
					totalXPBoostPurchased += (double)bundleItemModel.XpBoostAmount;
					playerInventoryModel.GoldCurrencyAmount = playerInventoryModel.GoldCurrencyAmount + bundleItemModel.GoldAmount;
					totalGoldPurchased += bundleItemModel.GoldAmount;
					playerInventoryModel.TotalStarPointsCurrency = playerInventoryModel.TotalStarPointsCurrency + bundleItemModel.StarPointsAmount;
					totalStarPointsPurchased += (double)bundleItemModel.StarPointsAmount;
				}
				else
				{
					// The instance ID and stack count are set on the Clone() result, not on the
					// catalog's itemByID.
					ItemModel itemModel = itemByID.Clone();
					itemModel.InstanceID = purchasedItems[i].InstanceID;
					itemModel.StackedCount = ItemCollection.GetUsesIncremented_PlayfabBug(playerInventoryModel, itemModel.ID, purchasedItems[i].UsesIncrementedBy, purchasedItems[i].RemainingUses);
					playerInventoryModel.AddItemWithStackCount(itemModel);
					// Merges entries that share a catalog ID so the summary shows one row per
					// item; for example stacks of 2 and 3 of one ID give a single entry with
					// StackedCount 5.
					if (dictionary.ContainsKey(itemByID.ID))
					{
						dictionary[itemByID.ID].StackedCount += itemModel.StackedCount;
					}
					else
					{
						// The dictionary keeps its own Clone() result rather than itemModel, which
						// was handed to the inventory, and later merges add to that stored entry.
						dictionary.Add(itemByID.ID, itemModel.Clone());
						dictionary[itemByID.ID].StackedCount = itemModel.StackedCount;
					}
				}
			}
			// Deducts the gem price from the local gem balance once per purchase, with 0u passed
			// as the fallback when the prices have no GM entry.
			playerInventoryModel.GemsCurrencyAmount -= (int)purchasedPlayfabCatalogItem.StoreItem.VirtualCurrencyPrices.TryGetValue("GM", 0u);
			// A save is written only when gold or XP was credited in this purchase.
			if (totalGoldPurchased > 0.0 || totalXPBoostPurchased > 0.0)
			{
				saveGameController.SaveGame();
			}
			showItemMeshesAndDialog(dictionary);
		}

		private void showItemMeshesAndDialog(Dictionary<string, ItemModel> purchasedItemIDToStackedModel)
		{
			// Counting finishes before any spawn starts, so a callback that runs immediately
			// already compares against the full total; with nothing to spawn, no callback runs and
			// the summary stays inactive.
			numViewsToSpawn += ((totalGemsPurchased > 0.0) ? 1 : 0);
			numViewsToSpawn += ((totalXPBoostPurchased > 0.0) ? 1 : 0);
			numViewsToSpawn += ((totalGoldPurchased > 0.0) ? 1 : 0);
			numViewsToSpawn += ((totalStarPointsPurchased > 0.0) ? 1 : 0);
			numViewsToSpawn += purchasedItemIDToStackedModel.Count;
			if (totalGemsPurchased > 0.0)
			{
				new SpawnCurrencyViewCMD("GM", "StoreUIMeshes", onCurrencyMeshSpawned, null).Execute();
			}
			if (totalXPBoostPurchased > 0.0)
			{
				new SpawnCurrencyViewCMD("XP", "StoreUIMeshes", onCurrencyMeshSpawned, null).Execute();
			}
			if (totalGoldPurchased > 0.0)
			{
				new SpawnCurrencyViewCMD("GC", "StoreUIMeshes", onCurrencyMeshSpawned, null).Execute();
			}
			if (totalStarPointsPurchased > 0.0)
			{
				new SpawnCurrencyViewCMD("SP", "StoreUIMeshes", onCurrencyMeshSpawned, null).Execute();
			}
			foreach (KeyValuePair<string, ItemModel> item in purchasedItemIDToStackedModel)
			{
				new SpawnItemViewFromTypeCMD(item.Value, "StoreUIMeshes", onItemMeshSpawned, null).Execute();
			}
		}

		private void onItemMeshSpawned(GameObject itemView, ItemModel itemModel)
		{
			string name = itemModel.Name + STACKED_COUNT_SYMBOL + itemModel.StackedCount;
			storeUIView.PurchaseSummaryView.AddItem(itemView, name, 0.0, itemModel.ItemType);
			numViewsSpawned++;
			checkAndShowSummaryView();
		}

		private void onCurrencyMeshSpawned(CurrencyView currencyView, string currencyCode)
		{
			string name = null;
			double currencyAmount = 0.0;
			// The display name comes from currency data, and the amount is the total credited for
			// that code.
			CurrencyData currencyDataByCode = CurrencyConstants.GetCurrencyDataByCode(currencyCode);
			name = currencyDataByCode.CurrencyName;
			switch (currencyCode)
			{
			case "GM":
				currencyAmount = totalGemsPurchased;
				break;
			case "XP":
				currencyAmount = totalXPBoostPurchased;
				break;
			case "GC":
				currencyAmount = totalGoldPurchased;
				break;
			case "SP":
				currencyAmount = totalStarPointsPurchased;
				break;
			}
			storeUIView.PurchaseSummaryView.AddItem(currencyView.gameObject, name, currencyAmount, ItemType.None);
			numViewsSpawned++;
			checkAndShowSummaryView();
		}

		private void checkAndShowSummaryView()
		{
			// Equality means every spawn requested in showItemMeshesAndDialog has reported back,
			// whatever order the callbacks arrived in.
			if (numViewsSpawned == numViewsToSpawn)
			{
				storeUIView.PurchaseSummaryView.gameObject.SetActive(true);
			}
		}
	}
}
