/*
 * Plays zone0's core loop: bought quests paying gold, quest node prerequisites, beating the boss
 * to open zone1, and the city's guildhall with its guildian, upgrades and gilding. Each test
 * starts in zone0 and then checks models registered in AppContext.Container. For gilding, it also
 * checks the stored server player.
 */
using DIFramework;
using Inventory;
using Player;
using Tutorial;
using UI.FirstTimeItem;
using UI.Commands;
using World;
using World.Zones;
using World.Zones.Cities;
using World.Zones.Guildhalls;
using World.Zones.Quests;
using Xunit;

namespace Game.Tests
{
	public class WorldTests : GameTest
	{
		[Fact]
		public void TheWorldShowsZone0WhereABoughtQuestPaysGold()
		{
			Host.Start();
			Host.Wait(20f);
			Assert.Equal("zone0", AppContext.Container.GetRegisteredInstance<WorldController>().VisibleZoneController.ID);

			Host.Click("QuestNode0/QuestNodeUIButton");
			Host.Wait(2f);
			Host.Click("selectQuestButtonBase");
			InventoryModel inventory = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
			// Gold is read right after the purchase, so any later rise can only come from the
			// quest paying out during the 30 seconds.
			double goldAfterPurchase = inventory.GoldCurrencyAmount;
			Host.Wait(30f);

			Assert.True(inventory.GoldCurrencyAmount > goldAfterPurchase);
		}

		[Fact]
		public void ANodeWithTwoPrerequisitesUnlocksOnceEachIsMetInTurn()
		{
			ZoneController zone = StartInZone0();
			QuestNodeModel[] nodes = zone.ZoneModel.AllQuestNodeModelsInZone.ToArray();

			Buy(zone, nodes[1]);
			// Node 1 is bought and levelled and its prerequisites refreshed, yet node 3 stays
			// locked until node 2 is bought too.
			nodes[1].CurrentQuestModel.SetLevelAndPrestigeMultipliersSet(1, nodes[1].ZonePrestigeMultipliersSet);
			new UpdateQuestNodePrereqsCMD(zone, nodes[1]).Execute();
			Assert.False(nodes[3].Unlocked);

			Buy(zone, nodes[2]);
			Assert.True(nodes[3].Unlocked);
		}

		[Fact]
		public void BeatingZone0sBossUnlocksZone1()
		{
			ZoneController zone = StartInZone0();
			BuyAll(zone);
			WorldController world = AppContext.Container.GetRegisteredInstance<WorldController>();
			// zone1 has no controller until the zone0 boss is beaten, which the 60 second wait
			// allows for.
			Assert.Null(world.GetZoneControllerByID("zone1"));

			Host.Wait(60f);

			Assert.NotNull(world.GetZoneControllerByID("zone1"));
			Assert.True(AppContext.Container.GetRegisteredInstance<FirstTimeItemUIController>().IsViewVisible);
		}

		[Fact]
		public void TheCityPanelPutsAGuildianInTheGuildhallWhichThenSpawnsIt()
		{
			CityController city = StartInZone0().CityControllers[0];
			GuildhallModel hall = city.cityModel.GuildhallModels[0];
			int spawned = 0;
			// The handler counts every spawn from guildhall 0, showing that the placed guildian
			// actually appears.
			city.GetGuildhallController(0).GuildianSpawned += guildian => spawned++;
			Host.Click("CityUIButton");
			Host.Wait(3f);
			Host.Click("ejectGuildianButton");
			// Ejecting empties the hall before a guildian is chosen.
			Assert.Null(hall.GuildianItemModel);

			Host.Click("selectGuildianCardButton");
			Host.Click("g0/SelectButton");
			Host.Wait(5f);

			Assert.Equal("g0", hall.GuildianItemModel.ID);
			Assert.True(spawned > 0);
		}

		[Fact]
		public void TheGuildhallUpgradesCapacityAndSpawnTimeForGold()
		{
			GuildhallModel hall = StartInZone0().CityControllers[0].cityModel.GuildhallModels[0];
			Host.Click("CityUIButton");
			Host.Wait(3f);
			Host.Click("UpgradeGuildhallButton");
			Host.Click("UpgradeCapacityButton");
			Host.Click("UpgradeSpawnTimeButton");

			Assert.Equal(3, hall.CurrentCapacity);
			Assert.Equal(2, hall.SpawnTurns);
			// One upgrade each of capacity and spawn time gives capacity 3, spawn turns 2 and 1900
			// gold left.
			Assert.Equal(1900d, AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel.GoldCurrencyAmount);
		}

		[Fact]
		public void GildingAGuildhallCostsGemsAndIsKeptOnTheZoneKey()
		{
			ZoneController zone = StartInZone0();
			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			player.TutorialProgressData.CompleteStep(TutorialStep.OPEN_CHEST_7);
			Host.Click("CityUIButton");
			Host.Wait(3f);
			Host.Click("UpgradeGuildhallButton");
			Host.Click("UnlockGildingBonusesButton");
			Host.Click("ConfirmPurchaseGildingButton");
			Host.Wait(1f);

			// Gilding adds 5 to the base capacity of 2; the server keeps 30 gems and writes "7"
			// into GildingData on the zone key zk0.
			Assert.Equal(2 + 5, zone.CityControllers[0].cityModel.GuildhallModels[0].GetCurrentCapacityWithGilding());
			PlayFab.Player stored = PlayFab.Players.Find(player.playFabID);
			Assert.Equal(30, stored.Balance("GM"));
			Assert.Equal("7", stored.OwnedItem("zk0").CustomData["GildingData"]);
		}
	}
}
