/*
 * Builds the app's dependency container at boot. It applies the saved vsync setting, then
 * registers the following: platform account, store and ad objects; a coroutine runner and an
 * update dispatcher parented under the app context; a scene controller; services built on one
 * PlayFab connection; and UI, localization, pool and notification objects. Services tied to a
 * catalog version are registered later, when the platform store's Ready stream emits. The
 * completion callback runs right after the synchronous registrations, so it can fire before those
 * catalog-bound services exist.
 */
using CoRoutine;
using Platforms;
using UnityEngine;
using Net.Connection;
using Net.Services.Title;
using Net.Services.Player;
using Net.Services.SaveGame;
using DIFramework;
using UI;
using Localization;
using Inventory.Localization;
using AppSceneManagement;
using UnityEngine.SceneManagement;
using Tutorial;
using PlayFab.ClientModels;
using Net.Services.Inventory;
using Net.Services.Daily;
using Services.Equipment;
using Net.Services.EventIsland;
using Net.Services.Cards;
using Net.Services.AdWatch;
using Net.Services.Account;
using ClientVersion;
using World.Zones.Guildians;
using Notifications;
using Lanralio;
using BuyMultiple;
using Prestige;
using UpdateDispatch;
using GuildQuestAnalytics;
using Inventory.Cards.Guildians;
using ShowcaseStoreItem;
using World.Zones.Enemies;
using UniRx;

namespace Boot.Commands
{
	/// <summary>
	/// A one-shot command: the constructor only stores its inputs, and Execute does all the work.
	/// </summary>
	public class SetupGameContextCMD
	{
		private GameServernENVDetails gameServerENVDetails;
		private string platformDataVersion;
		private string playFabTitleVersion;
		private System.Action onComplete;

		public SetupGameContextCMD(GameServernENVDetails gameServerENVDetails, string platformDataVersion, string playFabTitleVersion, System.Action onComplete)
		{
			this.gameServerENVDetails = gameServerENVDetails;
			this.platformDataVersion = platformDataVersion;
			this.playFabTitleVersion = playFabTitleVersion;
			this.onComplete = onComplete;
		}

		public void Execute()
		{
			// Runs before any registration; it only reads PlayerPrefs and writes QualitySettings.
			setupVsync();

			DependencyContainer container = AppContext.Instance.DependencyContainer;

			PlatformAccount platformAccount = Helper.GetPlatformAccount(gameServerENVDetails.TitleId);
			// The store id is the data version with a "store-" prefix, e.g. version "01" gives
			// "store-01".
			PlatformStore platformStore = Helper.GetPlatformStore("store-" + platformDataVersion);

			// order of these is important
			container.RegisterInstance<PlatformAccount>(platformAccount);
			container.RegisterInstance<PlatformStore>(platformStore);
			container.RegisterInstance<PlatformAd>(Helper.GetPlatformAd());
			Sounds.SoundController.OnLoadSoundSettings();

			IFlareSdk flareSdk = new FlareSdkBuilder().Build();
			container.RegisterInstance<IFlareSdk>(flareSdk);

			CoRoutineRunner coRoutineRunner = CoRoutineRunner.Instance;
			// Passing false keeps the runner's local position, rotation and scale as they are
			// under the new parent, rather than keeping its world placement.
			coRoutineRunner.transform.SetParent(AppContext.Instance.transform, false);
			container.RegisterInstance<CoRoutineRunner>(coRoutineRunner);
			
			// The scene controller records the currently active scene's name and the "Transition"
			// scene name, and it takes the runner registered just above.
			container.RegisterInstance<AppSceneController>(
				new AppSceneController(SceneManager.GetActiveScene().name, "Transition", coRoutineRunner));

			
			UpdateDispatcher updateDispatcher = new GameObject("UpdateDispatcher").AddComponent<UpdateDispatcher>();
			updateDispatcher.transform.SetParent(AppContext.Instance.transform, false);
			container.RegisterInstance<UpdateDispatcher>(updateDispatcher);

			// A single connection for the environment's title id is shared by every service below
			// that takes one.
			PlayFabConnection playFabConnection = new PlayFabConnection(gameServerENVDetails.TitleId);

			// register Services
			container.RegisterInstance<InventoryService>(new InventoryService(playFabConnection, gameServerENVDetails.CloudScriptRevision,
				platformStore, true));
			container.RegisterInstance<PlayerService>(new PlayerService(playFabConnection));
			container.RegisterInstance<SaveGameService>(new SaveGameService(playFabConnection));
			container.RegisterInstance<EquipmentService>(new EquipmentService(playFabConnection));
			container.RegisterInstance<PlayFabTitleService>(new PlayFabTitleService());
			container.RegisterInstance<PlayFabTimeService>(new PlayFabTimeService());
			container.RegisterInstance<AccountLinkService>(new AccountLinkService(playFabConnection));
			container.RegisterInstance<GildingService>(new GildingService(playFabConnection, gameServerENVDetails.CloudScriptRevision));

			// register UI
			container.RegisterInstance<RootUIController>(new RootUIController());
			// Localization is set up with the "Localization/" path and English as the language.
			container.RegisterInstance<LocalizationController>(new LocalizationController("Localization/", LocalizaionLanguage.EN));
			container.RegisterInstance<ItemLocalizationController>(new ItemLocalizationController());
			container.RegisterInstance<ClientVersionController>(new ClientVersionController(playFabTitleVersion));
			container.RegisterInstance<BuyMultipleController>(new BuyMultipleController());
			container.RegisterInstance<AnalyticsController>(new AnalyticsController());

			// register guildian zone derivation
			container.RegisterInstance<GuildianZoneViewFactory>(new GuildianZoneViewFactory());
			container.RegisterInstance<GuildianZoneViewPoolCollection>(
				new GuildianZoneViewPoolCollection(AppContext.Instance.transform));
			container.RegisterInstance<GuildianZoneModelPool>(new GuildianZoneModelPool());
			container.RegisterInstance<GuildianZoneControllerPool>(new GuildianZoneControllerPool());

			// register enemy zone derivation
			container.RegisterInstance<EnemyZoneViewFactory>(new EnemyZoneViewFactory());
			container.RegisterInstance<EnemyZoneViewPoolCollection>(
				new EnemyZoneViewPoolCollection(AppContext.Instance.transform));

			// register Local notifications
			container.RegisterInstance<INotificationManager>(new AndroidNotificationManager());

			// catalog dependant services are registered here don't ever register anything after these
			// This will associate the services with a certain version of the catalog data
			platformStore.Ready.Subscribe(catalog => {

				// Runs when Ready emits. StoreConfig.CatalogVersion is read at that moment, so the
				// vault, forge, skill point and daily services are bound to the catalog that was
				// loaded. The remaining registrations here take only the connection or nothing.
				container.RegisterInstance<VaultService>(
					new VaultService(playFabConnection, gameServerENVDetails.CloudScriptRevision, platformStore.StoreConfig.CatalogVersion));
				container.RegisterInstance<ForgeService>(
					new ForgeService(playFabConnection, gameServerENVDetails.CloudScriptRevision, platformStore.StoreConfig.CatalogVersion));
				container.RegisterInstance<SkillPointsService>(
					new SkillPointsService(playFabConnection, gameServerENVDetails.CloudScriptRevision, platformStore.StoreConfig.CatalogVersion));
				container.RegisterInstance<DailiesService>(
					new DailiesService(playFabConnection, gameServerENVDetails.CloudScriptRevision, platformStore.StoreConfig.CatalogVersion));
				container.RegisterInstance<EventIslandService>(
					new EventIslandService(playFabConnection));
				container.RegisterInstance<CardUpgradeService>(
					new CardUpgradeService(playFabConnection));
				container.RegisterInstance<AdWatchSaveDataService>(
					new AdWatchSaveDataService(playFabConnection));
				container.RegisterInstance<PlayerEarnedNewGuildianController>(
					new PlayerEarnedNewGuildianController());
				container.RegisterInstance<ShowcaseStoreItemController>(
					new ShowcaseStoreItemController());
			});

			// onComplete may be null; in that case Execute simply ends after registering.
			if (onComplete != null)
			{
				onComplete();
			}
		}

		private void setupVsync()
		{
			// When the vsync pref is unset it defaults to 1. Any positive value syncs every
			// vertical blank, and 0 or a negative value turns syncing off.
			bool vsyncEnabled = PlayerPrefs.GetInt("vsync", 1) > 0;
			QualitySettings.vSyncCount = vsyncEnabled ? 1 : 0;
		}
	}
}
