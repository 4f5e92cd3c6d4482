using DIFramework;
using Inventory;
using Player;
using UI.Commands;
using World;
using World.Zones;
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
			foreach (QuestNodeModel node in zone.ZoneModel.AllQuestNodeModelsInZone) Buy(zone, node);
			WorldController world = AppContext.Container.GetRegisteredInstance<WorldController>();
			Assert.Null(world.GetZoneControllerByID("zone1"));

			Host.Wait(60f);

			Assert.NotNull(world.GetZoneControllerByID("zone1"));
		}

		private ZoneController StartInZone0()
		{
			Host.Start();
			Host.Wait(20f);
			return AppContext.Container.GetRegisteredInstance<WorldController>().VisibleZoneController;
		}

		private static void Buy(ZoneController zone, QuestNodeModel node)
		{
			new PurchaseQuestCMD(node, node.AvailableQuestModels[0]).Execute();
			new UpdateQuestNodePrereqsCMD(zone, node).Execute();
		}
	}
}
