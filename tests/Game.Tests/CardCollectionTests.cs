/*
 * Covers the card collection screen, equipping cards into slots, and upgrading them. Each test
 * first puts items on the server, saves the server's players and restarts, so the client loads
 * them as owned inventory. Tests then drive the second session's host and read three places: the
 * client models, the save data and the server's item custom data. Because the helpers set state on
 * the reloaded player, every test must call StartOwning before it touches Game or Player.
 */
using System;
using System.IO;
using System.Linq;
using CardCollection.CardSelection;
using Host;
using Inventory;
using Inventory.BuffCards;
using Player;
using Tutorial;
using UI.Commands;
using UnityEngine;
using World;
using World.Zones.Quests;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A player whose server inventory holds some cards and slots: the first start makes the player,
	/// the server grants the items, and a second start loads them, past the tutorial steps that open
	/// the card collection and the forge, with gold to spend.
	/// </summary>
	public abstract class OwnedCardsTest : GameTest
	{
		/// <summary>
		/// Gold given after the restart, large enough for any upgrade here. Upgrade tests compare
		/// against it: 1e6 minus a 1e4 upgrade leaves 990000.
		/// </summary>
		protected const double GOLD = 1e6;

		/// <summary>
		/// The second session's host. After StartOwning, tests click through this host, not the
		/// base Host, which ran the first session.
		/// </summary>
		protected GameHost Game;
		protected PlayerModel Player;

		/// <summary>
		/// The first of the server's players; on the fresh data folder this is the player the first
		/// start created.
		/// </summary>
		internal static PlayFab.Player ServerPlayer { get { return PlayFab.Players.All[0]; } }

		protected void StartOwning(params string[] itemIds)
		{
			Host.Start();
			Host.Wait(20f);
			// Each ID is granted once per listing, so an ID given twice yields two copies, as the
			// upgrade tests need.
			foreach (string id in itemIds) PlayFab.Server.Grant(PlayFab.Title.Get("DEV_TITLE_ID"), ServerPlayer, id);
			// Writes the server's players out so the next session reads the grants.
			PlayFab.Players.Save();
			// The running session loaded its inventory before the grants, so only a new session
			// sees them.
			Restart();
			// The tutorial steps and gold are set after the restart because they go on the
			// reloaded PlayerModel; set earlier, the reload would replace them.
			Player.TutorialProgressData.CompleteStep(TutorialStep.OPEN_CHEST_7);
			Player.TutorialProgressData.CompleteStep(TutorialStep.CLOSE_CITY_17);
			Player.InventoryModel.GoldCurrencyAmount = GOLD;
		}

		protected void Restart()
		{
			// Resets the engine before the new host is built, in the same order as the base
			// constructor.
			Engine.Reset();
			// TextWriter.Null discards the host's output.
			Game = new GameHost(TextWriter.Null);
			Game.Start();
			Game.Wait(20f);
			// Re-read from the container because the restart registers a new PlayerModel.
			Player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
		}

		protected BuffCardItemModel Card(string id)
		{
			// The cast throws if the ID names an item that is not a buff card.
			return (BuffCardItemModel)Player.InventoryModel.GetItemByID(id);
		}

		protected static PlayFab.ClientModels.ItemInstance OnServer(string itemId)
		{
			// FirstOrDefault returns null when the server holds no such item, so callers that read
			// CustomData from it expect the item to exist.
			return ServerPlayer.Inventory.FirstOrDefault(i => i.ItemId == itemId);
		}
	}

	public class CardCollectionTests : OwnedCardsTest
	{
		[Fact]
		public void TheListShowsTheChosenCategorysCardsThatPassTheFilters()
		{
			// bc_explore_gold is granted twice, so the upgradeable filter below has a card to
			// keep.
			StartOwning("zk1", "g_mage", "bc_explorer_explore", "bc_explore_gold", "bc_explore_gold");
			Game.Click("EquipButton");
			Game.Wait(2f);
			// The first view lists only the explorer's card.
			Assert.Equal(new[] { "Explorer Explore +10" }, VisibleCards());
			Game.Click("SubCategory(Clone)");
			Game.Wait(1f);
			// The next subcategory lists nothing, and its slot group shows the level it unlocks
			// at.
			Assert.Empty(VisibleCards());
			Assert.Equal("Reach level 10.", GameObject.Find("slotGroupUnlockConditionText").GetComponent<TMPro.TextMeshProUGUI>().text);

			Game.Click("CategoryTab(Clone)");
			Game.Wait(1f);
			// Sorted because the test checks which cards are listed, not their order. Explore Gold
			// was granted twice yet is listed once.
			Assert.Equal(new[] { "Battle Gold +5", "Boss Attack +15", "Explore Gold +150" }, VisibleCards().OrderBy(n => n));

			Game.Type("searchInput", "explore");
			// The search keeps only names containing "explore", matched without regard to case.
			Assert.Equal(new[] { "Explore Gold +150" }, VisibleCards());
			// Clearing the search before setting the toggle isolates the upgradeable filter. Only
			// Explore Gold, the one card granted twice, passes it.
			Game.Type("searchInput", "");
			GameObject.Find("upgradeableCardsOnlyToggle").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
			Assert.Equal(new[] { "Explore Gold +150" }, VisibleCards());
		}

		[Fact]
		public void AnEquippedCardRaisesItsZonesQuestGoldUntilItIsEjected()
		{
			StartOwning("zk1", "bc_explore_gold");
			// Buys zone1's first quest through the command directly, without the quest view.
			QuestNodeModel node = AppContext.Container.GetRegisteredInstance<WorldController>().GetZoneControllerByID("zone1").ZoneModel.AllQuestNodeModelsInZone[0];
			new PurchaseQuestCMD(node, node.AvailableQuestModels[0]).Execute();
			Game.Wait(1f);
			QuestNodeController quest = AppContext.Container.GetRegisteredInstance<WorldController>().GetZoneControllerByID("zone1").AllQuestNodeControllersInZone[0];
			// Base quest gold with no card equipped.
			Assert.Equal(150d, quest.GoldBuffsQueryResult.BaseAndBuffsTotal);

			Game.Click("EquipButton");
			Game.Wait(2f);
			Game.Click("CategoryTab(Clone)");
			Game.Wait(1f);
			// This click equips the card. The total then rises from 150 to 300: the base plus the
			// card's +150.
			Game.Click("TutorialStep7");
			Game.Wait(2f);
			Assert.Equal(300d, quest.GoldBuffsQueryResult.BaseAndBuffsTotal);
			Assert.True(Player.ActiveItemBuffsCollection.IsBuffAppliedFromItem(Card("bc_explore_gold")));
			// The zone1 slot on the server records the equipped card's item ID.
			Assert.Equal("bc_explore_gold", OnServer("cs_zone1_a").CustomData["ActiveCardID"]);

			Game.Click("ejectButton");
			Game.Wait(1f);
			Assert.Equal(150d, quest.GoldBuffsQueryResult.BaseAndBuffsTotal);
			// After ejecting, the total falls back to 150 and the server slot holds "-1".
			Assert.Equal("-1", OnServer("cs_zone1_a").CustomData["ActiveCardID"]);
		}

		[Fact]
		public void UpgradingACardRaisesItsLevelAndBuffForItsGoldAndSaves()
		{
			// Waits five seconds after the upgrade so the save and the server update have finished
			// before they are read.
			EquipAndUpgradeTheExplorersCard(5f);

			Assert.Equal(1, Card("bc_explorer_explore").BuffModel.Level_ZeroBased);
			Assert.Equal(35d, ((Inventory.Guildians.GuildianItemModel)Player.InventoryModel.GetItemByID("g0")).ExploreBuffQueryResult.BaseAndBuffsTotal);
			// The upgrade costs 1e4 gold: 1000000 becomes 990000, in both the live inventory and
			// the last save.
			Assert.Equal(GOLD - 1e4, Player.InventoryModel.GoldCurrencyAmount);
			Assert.Equal(GOLD - 1e4, Player.LastSaveGameData.PlayerModelSaveData.GoldCurrencyAmount);
			// The server stores the new zero-based level as a string.
			Assert.Equal("1", OnServer("bc_explorer_explore").CustomData["BuffLevel"]);
		}

		[Fact]
		public void ACardPastTheCostTablesLastLevelShowsTwiceThatLevelsGold()
		{
			StartOwning("csg_explorer", "cs_explorer_a", "bc_explorer_explore");
			// The level is set before the details view opens, so the view computes the cost for
			// level 12.
			Card("bc_explorer_explore").BuffModel.Level_ZeroBased = 12;
			Game.Click("EquipButton");
			Game.Wait(2f);
			Game.Click("cardDetailsButton");
			Game.Wait(1f);

			// Contains, because the cost appears abbreviated inside a longer text.
			Assert.Contains("2.88M", UnityEngine.Object.FindObjectOfType<CardCollection.CardDetails.CardDetailsView>().UpgradeCostText.text);
		}

		[Fact]
		public void AnEquippedUpgradedCardIsBackInItsSlotAfterARestart()
		{
			// Waits only one second, because the restart that follows reads the state back from
			// the server.
			EquipAndUpgradeTheExplorersCard(1f);

			Restart();

			BuffCardSlotItemModel slot = (BuffCardSlotItemModel)Player.InventoryModel.GetItemByID("cs_explorer_a");
			// Same, not Equal: after loading, the slot must hold the very card object in the
			// inventory, not a copy of it.
			Assert.Same(Card("bc_explorer_explore"), slot.CardItemModel);
			Assert.Equal(1, Card("bc_explorer_explore").BuffModel.Level_ZeroBased);
			Assert.True(Player.ActiveItemBuffsCollection.IsBuffAppliedFromItem(Card("bc_explorer_explore")));
		}

		[Fact]
		public void AnUpgradeTheServerRefusesKeepsTheLevelAndTheGold()
		{
			StartOwning("csg_explorer", "cs_explorer_a", "bc_explorer_explore", "bc_explorer_explore");
			// The client loaded two copies, but the server now holds one fewer. The server can
			// then refuse the upgrade the client sends.
			ServerPlayer.Consume(OnServer("bc_explorer_explore"), 1);
			PlayFab.Players.Save();
			Game.Click("EquipButton");
			Game.Wait(2f);
			Game.Click("cardDetailsButton");
			Game.Wait(1f);
			Game.Click("UpgradeCardButton");
			Game.Wait(1f);

			Assert.Equal(0, Card("bc_explorer_explore").BuffModel.Level_ZeroBased);
			Assert.Equal(GOLD, Player.InventoryModel.GoldCurrencyAmount);
			// A fresh item may have no CustomData at all, and that counts as having no BuffLevel
			// key.
			Assert.False(OnServer("bc_explorer_explore").CustomData?.ContainsKey("BuffLevel") ?? false);
		}

		[Fact]
		public void ASlotRefusesACardOfAnotherTargetAndALockedSlotTakesNone()
		{
			StartOwning("csg_explorer", "cs_explorer_a", "bc_explore_gold");
			BuffCardSlotItemModel explorerSlot = (BuffCardSlotItemModel)Player.InventoryModel.GetItemByID("cs_explorer_a");
			// A gold card in the explorer's slot is not taken, and the slot stays at its empty ID.
			explorerSlot.CardItemModel = Card("bc_explore_gold");
			Assert.Equal(BuffCardSlotItemModel.EMPTY_CARD_ID, explorerSlot.ActiveCardID);

			// A clone of the catalog's zone1 slot, not the player's own. Giving it a card throws.
			BuffCardSlotItemModel lockedSlot = (BuffCardSlotItemModel)AppContext.Container.GetRegisteredInstance<CatalogModel>().GetItemByID("cs_zone1_a").Clone();
			Assert.Throws<Exception>(() => lockedSlot.CardItemModel = Card("bc_explore_gold"));
		}

		/// <summary>Owns the explorer's slot and two of its cards, equips one there and upgrades it from its details.</summary>
		private void EquipAndUpgradeTheExplorersCard(float waitSeconds)
		{
			StartOwning("csg_explorer", "cs_explorer_a", "bc_explorer_explore", "bc_explorer_explore");
			Game.Click("EquipButton");
			Game.Wait(2f);
			Game.Click("TutorialStep7");
			Game.Wait(2f);
			Game.Click("cardDetailsButton");
			Game.Wait(1f);
			Game.Click("UpgradeCardButton");
			Game.Wait(waitSeconds);
		}

		private static string[] VisibleCards()
		{
			// Names of the card views still active; the filters hide the rest.
			return UnityEngine.Object.FindObjectOfType<CardListView>().AllCards.Where(c => c.gameObject.activeSelf).Select(c => c.BuffCardItemModel.Name).ToArray();
		}
	}
}
