/*
 * Exercises the chest vault: opening one or ten chests, paging through the rewards, melting a
 * stack for gems, losing a chest on the server, and the first-time rewards from buying every quest
 * in a zone. OpenVault starts the host, completes the DEFEAT_BOSS_6 step, grants the chests
 * through InventoryService and opens the vault scene. Most tests then compare the client
 * InventoryModel with the server-side player in Players.All[0], using the helpers at the end to
 * count cards and read balances.
 */
using System.Linq;
using ChestInventory;
using DIFramework;
using Inventory;
using Inventory.Chests;
using Net.Services.Inventory;
using PlayFab;
using PlayFab.ClientModels;
using Player;
using Tutorial;
using UI.FirstTimeItem;
using UI.GuildianInfo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class VaultTests : GameTest
	{
		/// <summary>
		/// OpenVault grants this chest type; only the zone-key test works with chest_1 instead.
		/// </summary>
		private const string CHEST = "chest_3";

		private InventoryModel Inventory { get { return AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel; } }

		[Fact]
		public void OpeningOneChestCreditsItsCurrenciesAndAddsItsCardsAsTheServerGrants()
		{
			OpenVault(2);
			double gold = Inventory.GoldCurrencyAmount;

			Host.Click("OpenSingleButton");
			Host.Wait(5f);
			Host.Click("DismissButton");

			string shown = Host.Show();
			// One chest_3 gives 5 gems and 2000 gold, shown as 2.00K. The gems go from 50 to 55,
			// the two chests become one, and three cards are added on both client and server.
			Assert.Contains("RewardNameText \"5 <sprite name=GemsCurrency>\"", shown);
			Assert.Contains("RewardNameText \"2.00K <sprite name=GoldCurrency>\"", shown);
			Assert.Equal(55, Inventory.GemsCurrencyAmount);
			Assert.Equal(gold + 2000, Inventory.GoldCurrencyAmount);
			Assert.Equal(1, Inventory.GetItemByID(CHEST).StackedCount);
			Assert.Equal(3, ClientCards());
			Assert.Equal(3, ServerCards());
			Assert.Equal(Server("GM"), Inventory.GemsCurrencyAmount);
		}

		[Fact]
		public void AChestsGoldGrowsWithThePlayersLevel()
		{
			OpenVault(1);
			PlayerLevelModel level = AppContext.Container.GetRegisteredInstance<PlayerModel>().PlayerLevelModel;
			level.AddExperience(5000);
			ChestItemModel chest = (ChestItemModel)Inventory.GetItemByID(CHEST);
			double gold = Inventory.GoldCurrencyAmount;

			Host.Click("OpenSingleButton");
			Host.Wait(5f);

			Assert.True(level.Level > 0);
			// Gold is ceil(2000 + 2000 * GoldPerLevelMultiplier * level^1.7); with a multiplier of
			// 0.5 at level 1, that is 3000.
			Assert.Equal(gold + System.Math.Ceiling(2000 + 2000 * chest.GoldPerLevelMultiplier * System.Math.Pow(level.Level, 1.7f)), Inventory.GoldCurrencyAmount);
		}

		[Fact]
		public void OpeningTenChestsConsumesTenAndAddsTheCardsTheServerGrants()
		{
			OpenVault(12);

			Host.Click("OpenMultipleButton");
			Host.Wait(8f);

			// Twelve chests less the ten opened leaves two, and ten chests at three cards each
			// make 30.
			Assert.Equal(2, Inventory.GetItemByID(CHEST).StackedCount);
			Assert.Equal(2, Owned(CHEST).RemainingUses);
			Assert.Equal(30, ServerCards());
			Assert.Equal(30, ClientCards());
			Assert.Equal(Server("GM"), Inventory.GemsCurrencyAmount);
		}

		[Fact]
		public void ClaimingPagesThroughTheRewardsAndTheDismissReturnsTheCamera()
		{
			ChestInventorySceneView view = OpenVault(12);
			Host.Click("OpenMultipleButton");
			Host.Wait(8f);

			for (int page = 0; page < 4; page++)
			{
				// The 30 rewards come in pages of 8, 8, 8 and 6, and two DismissButton clicks move
				// on from each page.
				Assert.Equal(page < 3 ? 8 : 6, Object.FindObjectsOfType<RewardView>().Length);
				Host.Click("DismissButton");
				Host.Wait(2f);
				Host.Click("DismissButton");
				Host.Wait(2f);
			}

			Assert.Empty(Object.FindObjectsOfType<RewardView>());
			// After the last page the vault camera is back at PreviousCameraStart.
			Assert.Equal(view.PreviousCameraStart.position, view.ChestInventoryCamera.transform.position);
			Host.Click("CloseSceneButton");
			Host.Wait(2f);
			Assert.True(Object.FindObjectOfType<ChestInventorySceneView>() == null);
		}

		[Fact]
		public void MeltingAStackPaysItsGemsAndRemovesIt()
		{
			ChestInventorySceneView view = OpenVault(3);

			Host.Click("MeltChestsButton");
			Host.Wait(1f);
			Host.Click("chestStackListElemViewReference(Clone)");
			Host.Click("ConfirmMeltButton");
			Host.Wait(5f);

			// Three chest_3 melt for 8 gems each, so 50 + 24 = 74, and the message names the 24.
			Assert.Equal(50 + 3 * 8, Inventory.GemsCurrencyAmount);
			Assert.Equal(Server("GM"), Inventory.GemsCurrencyAmount);
			Assert.Null(Inventory.GetItemByID(CHEST));
			Assert.DoesNotContain(Players.All[0].Inventory, i => i.ItemId == CHEST);
			Assert.Equal("You received 24 Gems", view.MeltedGemsReceivedText.text);
		}

		[Fact]
		public void AChestNoLongerOwnedIsDroppedAndTheVaultStaysUsable()
		{
			ChestInventorySceneView view = OpenVault(2);
			// The chest is removed from the server's inventory only, so the client still counts
			// two.
			Players.All[0].Inventory.Remove(Owned(CHEST));
			Players.Save();

			Host.Click("OpenSingleButton");
			Host.Wait(10f);

			// The failed opening drops the missing chest on the client, leaving one, grants no
			// gems and leaves the vault's buttons usable.
			Assert.Equal(1, Inventory.GetItemByID(CHEST).StackedCount);
			Assert.Equal(50, Inventory.GemsCurrencyAmount);
			Assert.True(view.CloseSceneButton.gameObject.activeInHierarchy);
			Assert.True(view.GetComponentInChildren<ChestInventoryView>().OpenSingleButton.interactable);
		}

		[Fact]
		public void AZoneKeysFirstTimeRewardsAreShownBesideItTheNewGuildianIsDetailedAndTheChestMelts()
		{
			// After every zone0 quest is bought and 60 seconds pass, the first-time item view is
			// showing with two additional items beside the key.
			BuyAll(StartInZone0());
			Host.Wait(60f);

			Assert.True(AppContext.Container.GetRegisteredInstance<FirstTimeItemUIController>().IsViewVisible);
			Assert.Equal(2, Object.FindObjectsOfType<AdditionalItemView>().Length);
			Assert.NotNull(Inventory.GetItemByID("chest_1"));
			Assert.NotNull(Owned("g_mage"));
			Host.Click("CloseButton");
			Host.Wait(3f);
			Host.Click("GuildianDetailsUIView(Clone)/CloseButton");
			Host.Wait(3f);

			Assert.True(AppContext.Container.GetRegisteredInstance<GuildianDetailsUIController>().IsViewVisible);
			Assert.Equal("Mage", Object.FindObjectOfType<GuildianDetailsUIView>().NameText.text);

			// The first-time Common Chest melts in the same session, once its stack is picked.
			Host.Click("GuildianDetailsUIView(Clone)/CloseButton");
			AppContext.Container.GetRegisteredInstance<PlayerModel>().TutorialProgressData.CompleteStep(TutorialStep.DEFEAT_BOSS_6);
			Host.Wait(3f);
			Host.Click("VaultButton");
			Host.Wait(3f);
			Host.Click("MeltChestsButton");
			Host.Wait(1f);
			// With no stack picked, confirming throws InvalidOperationException; the melt goes
			// through only after the stack is selected.
			Assert.Throws<System.InvalidOperationException>(() => Host.Click("ConfirmMeltButton"));
			Host.Click("chestStackListElemViewReference(Clone)");
			Host.Click("ConfirmMeltButton");
			Host.Wait(5f);

			Assert.Null(Inventory.GetItemByID("chest_1"));
			Assert.DoesNotContain(Players.All[0].Inventory, i => i.ItemId == "chest_1");
			// The chest_1 melts for 2 gems: 50 + 2.
			Assert.Equal(50 + 2, Inventory.GemsCurrencyAmount);
		}

		/// <summary>Starts a player past the vault's tutorial gate, holding that many chests, in the vault.</summary>
		private ChestInventorySceneView OpenVault(int chests)
		{
			Host.Start();
			Host.Wait(20f);
			AppContext.Container.GetRegisteredInstance<PlayerModel>().TutorialProgressData.CompleteStep(TutorialStep.DEFEAT_BOSS_6);
			InventoryService inventoryService = AppContext.Container.GetRegisteredInstance<InventoryService>();
			for (int i = 0; i < chests; i++) inventoryService.GrantItem(CHEST);
			AppContext.Container.GetRegisteredInstance<PlayerModel>().TutorialProgressData.CompleteStep(TutorialStep.DEFEAT_BOSS_6);
			Host.Wait(3f);
			Host.Click("VaultButton");
			Host.Wait(3f);
			return Object.FindObjectOfType<ChestInventorySceneView>();
		}

		private int ClientCards()
		{
			// Sums the stacks of cards and guildians on the client, less one, matching
			// ServerCards, which does the same over the server's instances.
			return Inventory.AllItems.Where(i => i.ItemType == ItemType.Card || i.ItemType == ItemType.Guildian).Sum(i => i.StackedCount) - 1;
		}

		private static int ServerCards()
		{
			// An instance with no RemainingUses counts as one.
			return Players.All[0].Inventory.Where(i => i.ItemClass == "Card" || i.ItemClass == "Guildian").Sum(i => i.RemainingUses ?? 1) - 1;
		}

		private static ItemInstance Owned(string itemId)
		{
			// Returns null when the server player owns no such item.
			return Players.All[0].Inventory.FirstOrDefault(i => i.ItemId == itemId);
		}

		private static int Server(string currency)
		{
			return Players.All[0].Balance(currency);
		}
	}
}
