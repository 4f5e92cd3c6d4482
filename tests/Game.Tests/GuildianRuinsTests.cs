using System.Linq;
using DIFramework;
using Inventory;
using Inventory.Guildians;
using Net.Services.Inventory;
using Player;
using Tutorial;
using UI.Commands;
using UI.Hud;
using UnityEngine;
using World;
using World.Zones.Quests;
using Xunit;

namespace Game.Tests
{
	public class GuildianRuinsTests : GameTest
	{
		[Fact]
		public void BeatingZone0sBossAddsItsSkillPointToThoseHeld()
		{
			Host.Start();
			Host.Wait(20f);
			InventoryModel inventory = Grant(2);
			var zone = AppContext.Container.GetRegisteredInstance<WorldController>().VisibleZoneController;
			foreach (QuestNodeModel node in zone.ZoneModel.AllQuestNodeModelsInZone)
			{
				new PurchaseQuestCMD(node, node.AvailableQuestModels[0]).Execute();
				new UpdateQuestNodePrereqsCMD(zone, node).Execute();
			}
			Host.Wait(60f);

			Assert.Equal(3, inventory.TotalStarPointsCurrency);
			Assert.Equal(3, PlayFab.Server.Session().Balance("SP"));
		}

		/// <summary>Star points granted as the server grants a prestige boss's, answered with the new total.</summary>
		private static InventoryModel Grant(int starPoints)
		{
			AppContext.Container.GetRegisteredInstance<SkillPointsService>().GrantSkillPoints(starPoints, "zone0");
			return AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
		}
	}
}
