/*
 * Starts the game and, after three seconds, checks what boot has done. Each platform, SDK, service
 * and controller listed must be registered in the container. The login scene's root must have
 * started, and the boot view must be gone. The wait is three seconds, while tests that need a
 * signed-in player wait twenty.
 */
using AppSceneManagement;
using Boot;
using CoRoutine;
using Lanralio;
using Localization;
using Net.Services.Inventory;
using Net.Services.SaveGame;
using Platforms;
using UI;
using UnityEngine;
using UpdateDispatch;
using World.Zones.Guildians;
using Xunit;

namespace Game.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void BootRegistersTheGameContextAndOpensTheLoginScene()
		{
			Host.Start();
			Host.Wait(3f);

			DIFramework.DependencyContainer container = AppContext.Container;
			Assert.NotNull(container.GetRegisteredInstance<PlatformAccount>());
			Assert.NotNull(container.GetRegisteredInstance<PlatformStore>());
			Assert.NotNull(container.GetRegisteredInstance<PlatformAd>());
			Assert.NotNull(container.GetRegisteredInstance<IFlareSdk>());
			Assert.NotNull(container.GetRegisteredInstance<CoRoutineRunner>());
			Assert.NotNull(container.GetRegisteredInstance<AppSceneController>());
			Assert.NotNull(container.GetRegisteredInstance<UpdateDispatcher>());
			Assert.NotNull(container.GetRegisteredInstance<InventoryService>());
			Assert.NotNull(container.GetRegisteredInstance<SaveGameService>());
			Assert.NotNull(container.GetRegisteredInstance<RootUIController>());
			Assert.NotNull(container.GetRegisteredInstance<LocalizationController>());
			Assert.NotNull(container.GetRegisteredInstance<GuildianZoneViewPoolCollection>());
			Assert.NotNull(container.GetRegisteredInstance<VaultService>());

			// The scene that holds the started root names the scene boot has moved to.
			AppSceneRoot root = Object.FindObjectOfType<AppSceneRoot>();
			Assert.True(root.IsStarted);
			Assert.Equal(AppSceneConstants.LOGINCREATE, root.gameObject.scene.name);
			// No boot view remains, so the boot scene was left rather than kept open beside the
			// login scene.
			Assert.Null(Object.FindObjectOfType<BootSceneView>());
		}
	}
}
