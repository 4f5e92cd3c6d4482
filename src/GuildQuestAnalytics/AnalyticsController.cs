/*
 * Central analytics hub that builds AnalyticEvent messages and forwards each one to every
 * registered backend, along with the player's PlayFab ID and the client title version. The
 * constructor adds the PlayFab backend and starts listening to UI views. Player listeners start
 * only when ListenToPlayerEvents is called, which needs a registered PlayerModel. Events cover
 * store opens, every tenth level, chests waiting at start, and card counts that hit a multiple.
 */
using System;
using System.Collections.Generic;
using World.Zones;
using DIFramework;
using World;
using Player;
using UI;
using ClientVersion;
namespace GuildQuestAnalytics
{
	public class AnalyticsController
	{
		private const string PREFS_OPENED_STORE = "PlayerOpenedStore";
		/// <summary>
		/// Duplicate-card and unique-card events fire only when the respective count is an exact
		/// multiple of these values.
		/// </summary>
		private const int DUPLICATES_NEEDED = 10;
		private const int UNIQUES_NEEDED = 5;

		// Info labeled constants
		public const string INFO_TUTORIAL_STEP_NUMBER = "Step";
		public const string INFO_ZONE_INDEX = "ZoneIndex";
		public const string INFO_CHEST_NAME = "ChestName";
		public const string INFO_NODE_INDEX = "NodeIndex";
		public const string INFO_CARD_COUNT = "CardCount";
		public const string INFO_LEVEL_NUMBER = "Level";
		public const string INFO_CHESTS_WAITING = "ChestsInInventory";
		public const string INFO_PRESTIGE_LEVEL = "PrestigeLevel";
		public const string INFO_RECIPE_USED = "RecipeUsed";
		public const string INFO_THEATRE_BOOST_ITEM_ID = "TheatreBoostItemID";
		public const string INFO_THEATRE_BOOST_PURCHASE_TYPE = "TheatreBoostPurchaseType";

		// LABELS CONSTANTS
		public const string LABEL_TUTORIAL_STEP = "TutorialStepComplete";
		public const string LABEL_ZONE_UNLOCKED = "ZoneUnlocked";
		public const string LABEL_QUEST_UNLOCKED = "QuestUnlocked";
		public const string LABEL_EARNED_CHEST = "EarnedChestTwo";
		public const string LABEL_ACHIEVED_LEVEL = "LevelEarned";
		public const string LABEL_DUPLICATE_CARDS = "DuplicateCards";
		public const string LABEL_UNIQUE_CARDS = "UniqueCards";
		public const string LABEL_CHESTS_WAITING_ON_START = "ChestsWaitingOnStart";
		public const string LABEL_PLAYER_PRESTIGED = "PlayerPrestiged";
		public const string LABEL_OPENED_STORE_FIRST = "FirstOpenedStore";
		public const string LABEL_OPENED_STORE = "OpenedStore";
		public const string LABEL_TRANSMUTE_CARD = "TransmuteSuccess";
		public const string LABEL_SPENT_STAR_POINTS = "PlayerSpentStarPoint";
		public const string LABEL_ASCENDED_GUILDIAN = "PlayerAscendedGuildian";
		public const string LABEL_DECEND_GUILDIAN = "PlayerDecendedGuildian";
		public const string LABEL_THEATRE_BOOST_ACIVATED = "TheatreBoostActivated";

		private PlayerModel _playerModel;
		private List<BaseAnalytics> analyticSystems = new List<BaseAnalytics>();
		private ClientVersionController clientVersionController;

		/// <summary>
		/// Resolved from the container on first use and cached, so the player model only has to be
		/// registered by the time it is first read.
		/// </summary>
		private PlayerModel playerModel
		{
			get
			{
				if(_playerModel == null)
				{
					_playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
				}
				return _playerModel;
			}
			set{ _playerModel = value; }
		}

		public AnalyticsController()
		{
			// Initiate analytic systems
			analyticSystems.Add(new GuildQuestPlayfabAnalytics());
			clientVersionController = AppContext.Container.GetRegisteredInstance<ClientVersionController>();

			// RootUIController must already be registered when this controller is constructed.
			ListenToUIEvents();
		}

		public void ListenToPlayerEvents()
		{
			playerModel.PlayerLevelModel.LevelUpdated += OnPlayerLevelUp;
			playerModel.InventoryModel.ItemAdded += OnPlayerEarnedItem;

			// Sums stack counts of all card containers. Stacks of 2 and 3 report 5 chests; zero
			// chests sends nothing.
			int numOfCachedChests = 0;
			for(int i = 0; i < playerModel.InventoryModel.AllItems.Count; i++)
			{
				if(playerModel.InventoryModel.AllItems[i].ItemType == Inventory.ItemType.CardsContainer)
				{
					numOfCachedChests += playerModel.InventoryModel.AllItems[i].StackedCount;
				}
			}

			if(numOfCachedChests > 0)
			{
				AnalyticEvent message = new AnalyticEvent(LABEL_CHESTS_WAITING_ON_START);
				message.AddInformation(INFO_CHESTS_WAITING, numOfCachedChests);
				SendMessage(message);
			}
		}

		private void OnPlayerEarnedItem(Inventory.ItemModel itemModel)
		{
			if(itemModel.ItemType == Inventory.ItemType.Card)
			{
				int duplicates = 0;
				int uniques = 0;

				// Every card entry adds one unique, and its stack beyond the first adds
				// duplicates. Stacks of 1, 3 and 2 give 3 uniques and 3 duplicates.
				for(int i = 0; i < playerModel.InventoryModel.AllItems.Count; i++)
				{
					if(playerModel.InventoryModel.AllItems[i].ItemType == Inventory.ItemType.Card)
					{
						if(playerModel.InventoryModel.AllItems[i].StackedCount > 1)
						{
							duplicates += playerModel.InventoryModel.AllItems[i].StackedCount -1 ;
						}
						uniques++;
					}
				}

				if(uniques % UNIQUES_NEEDED == 0)
				{
					AnalyticEvent message = new AnalyticEvent(LABEL_UNIQUE_CARDS);
					message.AddInformation(INFO_CARD_COUNT, uniques);
					SendMessage(message);
				}
				// A total of 0 duplicates also satisfies this test and sends an event.
				if(duplicates % DUPLICATES_NEEDED == 0)
				{
					AnalyticEvent message = new AnalyticEvent(LABEL_DUPLICATE_CARDS);
					message.AddInformation(INFO_CARD_COUNT, duplicates);
					SendMessage(message);
				}
				// The handler removes itself after the first card item, so card counts are checked
				// only once per subscription.
				playerModel.InventoryModel.ItemAdded -= OnPlayerEarnedItem;
			}
		}

		private void OnPlayerLevelUp(double zeroBasedLevel)
		{
			// The level arrives zero-based. A value of 9 becomes level 10 and sends LevelEarned
			// with 10; a value of 10 sends nothing.
			if((zeroBasedLevel + 1) % 10 == 0)
			{
				AnalyticEvent message = new AnalyticEvent(LABEL_ACHIEVED_LEVEL);
				message.AddInformation(INFO_LEVEL_NUMBER, zeroBasedLevel + 1);
				SendMessage(message);
			}
		}

		public void ListenToUIEvents()
		{
			RootUIController rootUIController = AppContext.Container.GetRegisteredInstance<RootUIController>();
			rootUIController.UIViewShown += OnUIShown;
		}

		private void OnUIShown(UIViewType uiViewType)
		{
			if(uiViewType == UIViewType.Store)
			{
				// The PlayerPrefs key marks the first store open on this device; every later open
				// sends the plain OpenedStore event.
				if(!UnityEngine.PlayerPrefs.HasKey(PREFS_OPENED_STORE))
				{
					UnityEngine.PlayerPrefs.SetInt(PREFS_OPENED_STORE, 1);
					AnalyticEvent message = new AnalyticEvent(LABEL_OPENED_STORE_FIRST);
					SendMessage(message);
				}
				else
				{
					AnalyticEvent message = new AnalyticEvent(LABEL_OPENED_STORE);
					SendMessage(message);
				}
			}
		}

		public void SendMessage(AnalyticEvent message)
		{
			foreach(BaseAnalytics analytics in analyticSystems)
			{
				// playerModel is read here, so sending requires PlayerModel to be registered.
				analytics.SendAnalytics(message, playerModel.playFabID, clientVersionController.currentTitleVersion);
			}
		}

	}
}
