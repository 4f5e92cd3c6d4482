/*
 * Tests quests in zone0. A tapped node buys its quest, and the buy-multiple setting upgrades it by
 * ten levels at the controller's cost. A quest can be destroyed, and an upgrade the gold cannot
 * cover is refused. Beating the boss drops a chest and schedules a notification. A rally point
 * releases only at its level. Most tests buy quests through the UI; BuyAll uses the commands.
 */
using System;
using System.Collections.Generic;
using AndroidNotifications;
using BuyMultiple;
using DIFramework;
using Inventory;
using Player;
using World.Zones;
using World.Zones.Quests;
using Xunit;

namespace Game.Tests
{
	public class QuestTests : GameTest
	{
		[Fact]
		public void ATappedNodeBuysItsQuestUpgradesItByTheMultiplierAndDestroysIt()
		{
			QuestNodeModel node = StartInZone0().ZoneModel.AllQuestNodeModelsInZone[0];
			Host.Click("QuestNode0/QuestNodeUIButton");
			Host.Wait(1f);
			Host.Click("selectQuestButtonBase");
			QuestModel quest = node.CurrentQuestModel;
			// A new player starts with 2000 gold, less the quest's initial cost.
			Assert.Equal(2000d - quest.InitialCost, Inventory.GoldCurrencyAmount);

			Host.Click("BuyMultipleButton");
			// The cost is taken from the controller before the upgrade, with the multiplier set,
			// so it is the amount the upgrade must charge.
			double cost = AppContext.Container.GetRegisteredInstance<BuyMultipleController>().GetCostForQuestLevels(quest, node.ZonePrestigeMultipliersSet);
			double goldBefore = Inventory.GoldCurrencyAmount;
			Host.Click("UpgradeQuestButton");
			// The multiplier makes one click ten levels.
			Assert.Equal(10, quest.Level);
			Assert.Equal(goldBefore - cost, Inventory.GoldCurrencyAmount);

			Host.Click("DestroyQuestButton");
			// Destroying needs the confirm click; afterward the node holds no quest.
			Host.Click("confirmButton");
			Assert.Null(node.CurrentQuestModel);
		}

		[Fact]
		public void AnUpgradeTheGoldDoesNotCoverIsRefused()
		{
			QuestNodeModel node = StartInZone0().ZoneModel.AllQuestNodeModelsInZone[0];
			Host.Click("QuestNode0/QuestNodeUIButton");
			Host.Wait(1f);
			Host.Click("selectQuestButtonBase");
			// 10 gold is set after buying, so the next upgrade cannot be paid for.
			Inventory.GoldCurrencyAmount = 10;

			// The click throws, and neither the level nor the gold changes.
			Assert.Throws<InvalidOperationException>(() => Host.Click("UpgradeQuestButton"));
			Assert.Equal(0, node.CurrentQuestModel.Level);
			Assert.Equal(10d, Inventory.GoldCurrencyAmount);
		}

		[Fact]
		public void BeatingTheBossDropsABossChestAndSchedulesTheBossReadyNotification()
		{
			BeatZone0sBoss();

			Assert.NotNull(Inventory.GetItemByID("chest_3"));
			// Exactly one notification is scheduled, set to fire later.
			LocalNotification notification = Assert.Single(LocalNotificationService.Scheduled);
			Assert.Equal("Boss ready", notification.Title);
			Assert.Equal("A boss in Greenvale is ready to fight.", notification.Message);
			Assert.True(notification.FireTime > DateTime.Now);
		}

		[Fact]
		public void ARallyPointReleasesItsGuildiansOnlyOnceAsManyAsItsLevelHaveGathered()
		{
			ZoneController zone = StartInZone0();
			// The node at index 4 is the one the test treats as the rally point.
			QuestNodeController rally = zone.AllQuestNodeControllersInZone[4];
			var released = new List<int>();
			rally.QuestCompleted += (node, guildians, count, destroyed) => released.Add(count);
			BuyAll(zone);
			// Level 2 is set after every node is bought, so the rally point gathers at that level
			// from here on.
			rally.QuestNodeModel.CurrentQuestModel.SetLevelAndPrestigeMultipliersSet(2, rally.QuestNodeModel.ZonePrestigeMultipliersSet);
			// Drops releases recorded while buying, before the level was set.
			released.Clear();

			Host.Wait(120f);

			Assert.Contains(released, count => count >= 2);
			// At least one release of two or more, and none smaller.
			Assert.DoesNotContain(released, count => count < 2);
		}

		/// <summary>
		/// Looked up on each read, so it follows whatever PlayerModel is registered.
		/// </summary>
		private InventoryModel Inventory
		{
			get { return AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel; }
		}

		private void BeatZone0sBoss()
		{
			BuyAll(StartInZone0());
			// Sixty seconds for the quests to beat the boss.
			Host.Wait(60f);
		}
	}
}
