/*
 * Tests the guildian ruins screen. It covers monoliths, spending star points on stat upgrades,
 * buying star points with gold, and star points from a boss. Each test signs in, grants star
 * points through the skill points service, and opens the ruins from the HUD. It then checks the
 * guildian's stats, the inventory's currency totals and the server's balance and custom data.
 */
using System;
using System.Linq;
using AnimatedTextureAtlas;
using DIFramework;
using GuildianRuins;
using GuildianRuins.Monolith;
using GuildianRuins.Nav;
using Inventory;
using Inventory.Guildians;
using Net.Services.Inventory;
using Player;
using Tutorial;
using UI.Hud;
using World;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class GuildianRuinsTests : GameTest
	{
		[Fact]
		public void TheRuinsShowAMonolithPerGuildianAndCloseBackToTheWorld()
		{
			InventoryModel inventory = OpenRuins(0);
			// One monolith view per owned guildian.
			Assert.Equal(inventory.GetAllItemsOfType<GuildianItemModel>().Count, Object.FindObjectsOfType<MonolithListElemView>().Length);

			Host.Click("NavView/CloseButton");
			Host.Wait(1f);

			Assert.Empty(Object.FindObjectsOfType<GuildianRuinsSceneView>());
			// Closing the ruins makes the HUD button clickable again.
			Assert.True(AppContext.Container.GetRegisteredInstance<HudUIController>().HudUIView.SkillPointsButton.interactable);
		}

		[Fact]
		public void AppliedStarPointsRaiseTheGuildiansStatsAndReachTheServer()
		{
			GuildianItemModel guildian = Guildian(OpenRuins(3));
			// Hit points are read before any upgrade, so the check after applying is relative.
			double hitPoints = guildian.HitPointsBuffQueryResult.BaseAndBuffsTotal;
			Host.Click("ShowStarPointsButton");
			Host.Wait(1f);
			Host.Click("upgradeButton");
			// Two clicks are two hit-point upgrades, held as pending until applied.
			Host.Click("upgradeButton");
			Host.Click("ApplyStarStatsButton");
			Host.Wait(1f);

			Assert.Equal(2, guildian.StarPointsModel.NumHPUpgrades);
			Assert.True(guildian.HitPointsBuffQueryResult.BaseAndBuffsTotal > hitPoints);
			// Applying writes the guildian's star points string to its item's custom data on the
			// server.
			Assert.Equal("3,0,0,0", PlayFab.Server.Session().Owned(guildian.InstanceID).CustomData["StarPoints"]);
		}

		[Fact]
		public void CancelGivesBackTheSpentStarPoints()
		{
			InventoryModel inventory = OpenRuins(3);
			Host.Click("ShowStarPointsButton");
			Host.Wait(1f);
			Host.Click("upgradeButton");
			Host.Click("CancelStarStatsButton");
			// After cancelling, no points count as spent and the guildian holds no upgrades.
			Host.Wait(2f);

			Assert.Equal(0, inventory.StarPointsCurrencySpent);
			Assert.Equal(0, Object.FindObjectOfType<GuildianNavListElemView>().GuildianItemModel.StarPointsModel.GetTotalNumUpgrades());
		}

		[Fact]
		public void FiveUpgradesAscendTheGuildianAndSwapItsAtlas()
		{
			// Fifteen points cover the five upgrades.
			GuildianItemModel guildian = Guildian(OpenRuins(15));
			Host.Click("ShowStarPointsButton");
			Host.Wait(1f);
			for (int i = 0; i < 5; i++) Host.Click("upgradeButton");
			Host.Click("ApplyStarStatsButton");

			// Five upgrades raise the zero-based ascension state from 0 to 1. The new atlas is
			// checked at once, with no wait.
			Assert.Equal(1, guildian.StarPointsModel.GetZeroBasedAscensionState());
			Assert.Contains(Object.FindObjectsOfType<TexAtlasAnimMeshRenderer>(), r => r.MeshRenderer.sharedMaterial.mainTexture.name == "ExplorerTexAtlas1");
		}

		[Fact]
		public void AStarPointBoughtWithGoldRaisesThePurchaseLevel()
		{
			InventoryModel inventory = OpenRuins(0);
			double gold = inventory.GoldCurrencyAmount;
			Host.Click("ShowPurchaseButton");
			Host.Click("PerformPurchaseButton");

			// One star point costs 1000 gold here and raises the purchase level, the total and the
			// server's SP balance to 1.
			Assert.Equal(gold - 1000, inventory.GoldCurrencyAmount);
			Assert.Equal(1, inventory.StarPointsPurchaseLevelAmount);
			Assert.Equal(1, inventory.TotalStarPointsCurrency);
			Assert.Equal(1, PlayFab.Server.Session().Balance("SP"));
		}

		[Fact]
		public void TooLittleGoldBuysNoStarPoint()
		{
			InventoryModel inventory = OpenRuins(0);
			// 999 gold is one less than the 1000 a star point cost in the test above.
			inventory.GoldCurrencyAmount = 999;
			Host.Click("ShowPurchaseButton");
			Host.Wait(1f);

			// The host's click throws, and no star point is added.
			Assert.Throws<InvalidOperationException>(() => Host.Click("PerformPurchaseButton"));
			Assert.Equal(0, inventory.TotalStarPointsCurrency);
		}

		[Fact]
		public void BeatingZone0sBossAddsItsSkillPointToThoseHeld()
		{
			Host.Start();
			Host.Wait(20f);
			// Two points are granted first, so the boss's point is counted on top of them.
			InventoryModel inventory = Grant(2);
			BuyAll(AppContext.Container.GetRegisteredInstance<WorldController>().VisibleZoneController);
			Host.Wait(60f);

			// Two granted plus one from zone0's boss makes 3, both in the client and on the
			// server.
			Assert.Equal(3, inventory.TotalStarPointsCurrency);
			Assert.Equal(3, PlayFab.Server.Session().Balance("SP"));
		}

		/// <summary>
		/// Opens the ruins from the HUD, past the tutorial step that shows its button and past level 0
		/// (where star points add nothing), holding some star points.
		/// </summary>
		private InventoryModel OpenRuins(int starPoints)
		{
			Host.Start();
			Host.Wait(20f);
			InventoryModel inventory = Grant(starPoints);
			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			// Level 10, because at level 0 star points add nothing to the stats.
			player.PlayerLevelModel.SetLevel(10);
			player.TutorialProgressData.CompleteStep(TutorialStep.PRESTIGE_CONFIRM_PRESTIGE_35);
			Host.Click("SkillPointsButton");
			Host.Wait(3f);
			return inventory;
		}

		/// <summary>Star points granted as the server grants a prestige boss's, answered with the new total.</summary>
		private static InventoryModel Grant(int starPoints)
		{
			// Grants as the server does for zone0's boss; the inventory returned is the one that
			// receives the total.
			AppContext.Container.GetRegisteredInstance<SkillPointsService>().GrantSkillPoints(starPoints, "zone0");
			return AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
		}

		private static GuildianItemModel Guildian(InventoryModel inventory)
		{
			// Single throws unless exactly one guildian is owned.
			return (GuildianItemModel)inventory.GetAllItemsOfType<GuildianItemModel>().Single();
		}
	}
}
