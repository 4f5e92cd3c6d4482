using AppSceneManagement;
using Inventory;
using PlayFab;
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
		public void AnotherTitleVersionShowsTheWarningAndKeepsTheWorldClosed()
		{
			Title.Get(PlayFabSettings.TitleId = "DEV_TITLE_ID").TitleData["TITLE_DATA_VERSION"] = "02";

			Host.Start();
			Host.Wait(15f);

			Assert.Contains("New version: 02", Object.FindObjectOfType<WarningUIView>().warningMessage.text);
			Assert.Equal(AppSceneConstants.LOGINCREATE, Object.FindObjectOfType<AppSceneRoot>().gameObject.scene.name);
		}
	}
}
