/*
 * Tests the store. The gem offers, bundles and prices are checked, along with the starter pack's
 * expiry on the server. Gem purchases are covered, including one refused for want of gems and a
 * one-time bundle that stays expired. Real-money purchases are covered answered unpaid and
 * answered paid. The showcase bundle opens the store. Every test opens the store from the HUD,
 * buys through clicks, and reads gems from the inventory and the server's GM balance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Inventory;
using Lanralio;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using Player;
using ShowcaseStoreItem;
using UI.Hud;
using UI.Store;
using UnityEngine;
using UnityEngine.Purchasing;
using World;
using World.Zones.Quests;
using Xunit;

namespace Game.Tests
{
	public class StoreTests : GameTest
	{
		/// <summary>
		/// Path of an offer's button; Buy picks among matches by position.
		/// </summary>
		private const string OFFER = "PurchasableItem(Clone)/Button";
		/// <summary>
		/// The same button inside the bundle list, for real-money offers.
		/// </summary>
		private const string RM_OFFER = "BundlePurchasesContainer/" + OFFER;

		[Fact]
		public void TheStoreListsGemOffersAndBundlesWithPricesAndStartsTheStarterPacksTimer()
		{
			StoreUIView store = OpenStore();

			// The active gem offers' prices, in list order.
			Assert.Equal(new[] { "10", "50", "30" }, Prices(store.GemPurchasesContainer));
			Assert.Equal(2, store.BundlePurchasesContainer.GetComponentsInChildren<PurchasableItemView>().Length);
			// Opening the store writes the starter pack's expiry to the server's player data.
			Assert.StartsWith("starter_pack:", Server.Session().Data["BundleExpiryTimes"].Value);
			// The confirm dialog opens with the chest already chosen, so BuyNowButton alone buys
			// it.
			Assert.Equal("Common Chest", store.ConfirmPurchaseDialogView.ItemNameText.text);
		}

		[Fact]
		public void BuyingAChestWithGemsTakesTheGemsAndShowsTheChest()
		{
			StoreUIView store = OpenStore();

			Host.Click("BuyNowButton");
			Host.Wait(1f);

			// 50 gems less the chest's 10 leaves 40, in the inventory and on the server.
			Assert.Equal(40, Inventory.GemsCurrencyAmount);
			Assert.Equal(40, Server.Session().Balance("GM"));
			Assert.NotNull(Inventory.GetItemByID("chest_1"));
			Assert.Equal("Common Chest x1", store.PurchaseSummaryView.GetComponentInChildren<PurchasedItemView>().ItemNameText.text);
		}

		[Fact]
		public void TheServerRefusesAPurchaseForWantOfGemsAndTheStoreShowsTheError()
		{
			StoreUIView store = OpenStore();
			Host.Click("BuyNowButton");
			Host.Wait(1f);
			Host.Click("PurchaseSummaryView/CloseButton");

			// The second offer costs 50 and 40 remain, so the server refuses. No gems are taken
			// and no chest is added.
			Buy(OFFER, 2);

			Assert.True(store.ErrorDialog.gameObject.activeSelf);
			Assert.Equal(40, Server.Session().Balance("GM"));
			Assert.Null(Inventory.GetItemByID("chest_3"));
		}

		[Fact]
		public void ABoughtOneTimeBundleIsHiddenAndStaysExpired()
		{
			StoreUIView store = OpenStore();

			// The third offer is the one-time bundle priced 30.
			Buy(OFFER, 3);

			// Bought, it drops out of the active prices, and its expiry is stored as 0.
			Assert.Equal(2, Prices(store.GemPurchasesContainer).Length);
			Assert.Equal("starter_pack:0", Server.Session().Data["BundleExpiryTimes"].Value);
			Assert.NotNull(Inventory.GetItemByID("chest_2"));
		}

		[Fact]
		public void ARealMoneyPurchaseIsAnsweredUnpaidAndTheStoreShowsTheFailure()
		{
			StoreUIView store = OpenStore();

			// By default the real-money purchase is answered unpaid, so the gems stay at 50 and
			// the server grants nothing.
			Buy(RM_OFFER, 1);

			Assert.True(store.ErrorDialog.gameObject.activeSelf);
			Assert.Equal(50, Server.Session().Balance("GM"));
			Assert.DoesNotContain(Server.Session().Inventory, i => i.ItemId == "gems_small");
		}

		[Fact]
		public void APaidRealMoneyPurchaseIsValidatedByTheServerAndCreditsTheGems()
		{
			StoreUIView store = OpenStore();
			string json = JsonConvert.SerializeObject(new { productId = "gems_small", orderId = "GPA.1" });
			string payload = JsonConvert.SerializeObject(new { json, signature = "signed" });
			// The receipt nests three layers: the order JSON, a payload holding that JSON and its
			// signature, and an outer object naming the store and transaction.
			StandardPurchasingModule.AnswerNextPurchasePaid(JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = "GPA.1", Payload = payload }));

			Buy(RM_OFFER, 1);

			// The paid pack adds 100 to the 50 held, making 150.
			Assert.Equal(150, Inventory.GemsCurrencyAmount);
			Assert.Equal(150, Server.Session().Balance("GM"));
			// The server receives the innermost order JSON as the receipt.
			Assert.Equal(json, Server.Session().Receipts.Single());
			Assert.Equal("gems_small", ((FlareSdk)AppContext.Container.GetRegisteredInstance<IFlareSdk>()).Receipts.Single().ProductId);
			Assert.True(store.PurchaseSummaryView.gameObject.activeSelf);
		}

		[Fact]
		public void OnceZone2sSecondQuestIsBuiltTheShowcaseOpensTheStoreWithItsBundle()
		{
			// The showcased bundle is added to the title here, under the ID that the game names.
			string id = (string)typeof(ShowcaseStoreItemController).GetField("SHOWCASE_ITEM_ID", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Title title = Title.Get(PlayFabSettings.TitleId = "DEV_TITLE_ID");
			// A one-time bundle with no items and a 3600-second limit.
			title.Catalog.Add(new CatalogItem { ItemId = id, ItemClass = "Bundle", DisplayName = "Showcase", CatalogVersion = title.CatalogVersion, Bundle = new CatalogItemBundleInfo { BundledItems = new List<string>() }, CustomData = "{\"IsOneTimeBundle\":\"1\",\"TimeLimitForBundle\":\"3600\"}" });
			// Listed in store-01 at 199 in RM.
			title.Stores["store-01"].Add(new StoreItem { ItemId = id, VirtualCurrencyPrices = new Dictionary<string, uint> { { "RM", 199 } } });
			// Beats zone0's boss so zone1 opens.
			BuyAll(StartInZone0());
			Host.Wait(60f);
			QuestNodeModel awaited = AppContext.Container.GetRegisteredInstance<WorldController>().GetZoneControllerByID("zone1").ZoneModel.AllQuestNodeModelsInZone[1];
			// Sets zone1's quest at index 1 directly, without buying it through the view.
			awaited.CurrentQuestModel = awaited.AvailableQuestModels[0];

			Host.Click("QuestNode0/QuestNodeUIButton");
			Host.Wait(1f);
			// Closing a quest view is what shows the showcase here.
			Host.Click("QuestUIView(Clone)/CloseButton");
			Host.Wait(1f);

			Assert.Equal("Showcase", Object.FindObjectOfType<StoreUIView>().ConfirmPurchaseDialogView.ItemNameText.text);
			Assert.True(AppContext.Container.GetRegisteredInstance<HudUIController>().HudUIView.ShowcasedItemButton.gameObject.activeSelf);
		}

		private InventoryModel Inventory
		{
			get { return AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel; }
		}

		/// <summary>Signs in and opens the store from the HUD, which the tutorial opens once a chest is opened.</summary>
		private StoreUIView OpenStore()
		{
			Host.Start();
			Host.Wait(20f);
			AppContext.Container.GetRegisteredInstance<PlayerModel>().TutorialProgressData.CompleteStep(Tutorial.TutorialStep.OPEN_CHEST_7);
			Host.Click("StoreButton");
			Host.Wait(2f);
			return Object.FindObjectOfType<StoreUIView>();
		}

		private void Buy(string offer, int nth)
		{
			// Clicks the nth object that matches the path.
			Host.Click(offer, nth);
			Host.Click("BuyNowButton");
			Host.Wait(1f);
		}

		private static string[] Prices(Transform list)
		{
			// The search includes inactive children, then keeps only views whose own object is
			// active, so hidden offers drop out.
			return list.GetComponentsInChildren<PurchasableItemView>(true).Where(v => v.gameObject.activeSelf).Select(v => v.PriceText.text).ToArray();
		}
	}
}
