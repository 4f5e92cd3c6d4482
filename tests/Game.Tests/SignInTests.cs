/*
 * Tests sign-in. A new player gets a PlayFab ID, the catalog and the first-time items, then
 * reaches the world. Catalog numbers are parsed in the title's format under a decimal-comma
 * culture. An owned legacy guildian without a conversion must not block entry. A different title
 * data version shows a warning and keeps the login scene. Two tests change the server's title
 * before starting.
 */
using System.Globalization;
using System.IO;
using AppSceneManagement;
using Inventory.BuffCards;
using Inventory.Chests;
using Inventory.Guildians;
using Inventory;
using Host;
using PlayFab;
using PlayFab.ClientModels;
using Player;
using UI.Error;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SignInTests : GameTest
	{
		[Fact]
		public void NewPlayerSignsInLoadsTheCatalogAndGetsTheFirstTimeItems()
		{
			Host.Start();
			Host.Wait(15f);

			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			Assert.False(string.IsNullOrEmpty(player.playFabID));
			Assert.NotNull(AppContext.Container.GetRegisteredInstance<CatalogModel>().GetItemByID("chest_1"));
			Assert.NotNull(player.InventoryModel.GetItemByID("zk0"));
			Assert.NotNull(player.InventoryModel.GetItemByID("g0"));
			Assert.Equal(AppSceneConstants.WORLD, Object.FindObjectOfType<AppSceneRoot>().gameObject.scene.name);
		}

		[Fact]
		public void OnADeviceThatWritesADecimalCommaTheCatalogsNumbersReadAsTheTitleWritesThem()
		{
			CultureInfo deviceCulture = CultureInfo.CurrentCulture;
			// Only the start runs under de-DE. The finally restores the culture even if the start
			// throws.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Host.Start();
				Host.Wait(15f);
			}
			finally
			{
				CultureInfo.CurrentCulture = deviceCulture;
			}

			CatalogModel catalog = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			// The expected values are the title's own: 1.5, 0.1 and 0.01 must not come back as 15,
			// 1 or 1.
			Assert.Equal(1.5, ((BuffCardItemModel)catalog.GetItemByID("bc_explorer_explore")).BuffModel.BuffLevelStep);
			Assert.Equal(0.1f, ((GuildianItemModel)catalog.GetItemByID("g0")).HitPointsLevelScale);
			Assert.Equal(0.01f, ((ChestItemModel)catalog.GetItemByID("chest_1")).GoldPerLevelMultiplier);
		}

		[Fact]
		public void AnOwnedLegacyGuildianWithNoConversionForItsTypeStillLetsThePlayerIn()
		{
			Host.Start();
			Host.Wait(15f);
			// The grant goes to the title with the legacy item, for the player the first start
			// made, and is saved for the next start.
			Server.Grant(AddLegacyGuildian(), Players.All[0], "g_old");
			Players.Save();

			Engine.Reset();
			// The item is added again after the reset, before the second start reads the catalog.
			AddLegacyGuildian();
			GameHost secondStart = new GameHost(TextWriter.Null);
			secondStart.Start();
			secondStart.Wait(15f);

			Assert.Equal(AppSceneConstants.WORLD, Object.FindObjectOfType<AppSceneRoot>().gameObject.scene.name);
		}

		/// <summary>Adds to the title a guildian that the catalog marks as a legacy form of g0.</summary>
		private static Title AddLegacyGuildian()
		{
			// Assigning TitleId inside the call points the game's settings at the same title the
			// test edits.
			Title title = Title.Get(PlayFabSettings.TitleId = "DEV_TITLE_ID");
			CatalogItem g0 = title.Item("g0");
			// Reuses g0's class, name and custom data, adding two keys after its closing brace.
			// The catalog then marks g_old as a legacy g0.
			title.Catalog.Add(new CatalogItem { ItemId = "g_old", ItemClass = g0.ItemClass, DisplayName = g0.DisplayName, CatalogVersion = title.CatalogVersion, CustomData = g0.CustomData.TrimEnd('}') + ",\"IsLegacy\":\"1\",\"NonLegacyID\":\"g0\"}" });
			return title;
		}

		[Fact]
		public void AnotherTitleVersionShowsTheWarningAndKeepsTheWorldClosed()
		{
			// The title reports version "02", which the game checks at sign-in.
			Title.Get(PlayFabSettings.TitleId = "DEV_TITLE_ID").TitleData["TITLE_DATA_VERSION"] = "02";

			Host.Start();
			Host.Wait(15f);

			Assert.Contains("New version: 02", Object.FindObjectOfType<WarningUIView>().warningMessage.text);
			// The player stays in the login scene.
			Assert.Equal(AppSceneConstants.LOGINCREATE, Object.FindObjectOfType<AppSceneRoot>().gameObject.scene.name);
		}
	}
}
