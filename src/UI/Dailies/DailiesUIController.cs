/*
 * Runs the daily login reward screen. Showing the view fetches the reward calendars and a server
 * timestamp in turn. It then advances a cloned copy of the player's daily progress to the next day
 * and builds the list with LoadRewardViewsCMD. The clone is copied to the player model only when
 * the current reward is claimed. The granted items are then applied to inventory, currencies and
 * experience. Each service callback unsubscribes both its success and failure handlers, so one
 * request is handled once. OnCompleteHandler fires once the flow ends without a claim, or after a
 * claim's grants are applied.
 */
using Currency.Commands;
using Dailies;
using DIFramework;
using Inventory;
using Inventory.BuffCards;
using Inventory.Bundle;
using Inventory.Chests;
using Inventory.Commands;
using Net.Services.Daily;
using Net.Services.Inventory;
using Net.Services.Title;
using Player;
using SaveGame;
using System;
using UI.Commands;
using UI.Dailies.Commands;
using Utils;
using DG.Tweening;

namespace UI.Dailies
{
	public class DailiesUIController : IUIController
	{
		public event Action<IUIController, bool> RequestFocus;

		/// <summary>
		/// Fired when this IUIController is hidden.  Used by ControllerCollection.
		/// </summary>
		public event Action<IUIController> ViewHidden;

		/// <summary>
		/// Fired when this IUIController is shown.  Used by ControllerCollection.
		/// </summary>
		public event Action<IUIController> ViewShown;

		public DailiesUIView DailiesUIView;
		/// <summary>
		/// Called once loading ends with nothing claimable, or after a claimed reward's grants have
		/// been applied.
		/// </summary>
		public Action OnCompleteHandler;

		private DailiesService dailiesService;
		private Net.Services.Title.PlayFabTimeService playfabTimeService;
		private PlayerModel playerModel;
		private CatalogModel catalogModel;
		private DailyRewardCalendarModel[] dailyRewardCalendars;
		private CalendarProgressModel currentCalendarProgressModel;
		private DailyRewardCalendarModel currentCalendar;
		/// <summary>
		/// Working copy of daily progress. It is edited freely while showing the screen and only
		/// committed to the player model in onCurrentRewardClaimed, so closing without claiming
		/// leaves saved progress unchanged.
		/// </summary>
		private DailiesProgressModel dailiesProgressModelClone;
		/// <summary>
		/// Server time from the latest timestamp, used both for the claim-time check and as the
		/// recorded claim time.
		/// </summary>
		private DateTime serverDateTime;
		private SaveGameController saveGameController;

		public DailiesUIController(DailiesUIView dailiesUIView)
		{
			this.DailiesUIView = dailiesUIView;

			//View events
			DailiesUIView.CloseButton.onClick.AddListener(OnClosePressed);

			dailiesService = AppContext.Container.GetRegisteredInstance<DailiesService>();
			playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			playfabTimeService = AppContext.Container.GetRegisteredInstance<PlayFabTimeService>();
			saveGameController = AppContext.Container.GetRegisteredInstance<SaveGameController>();
		}


		/// <summary>
		/// A missing view counts as hidden.
		/// </summary>
		public bool IsViewVisible { get { return DailiesUIView != null ? DailiesUIView.gameObject.activeSelf : false; } }
		public UIViewType UIViewType { get { return UIViewType.Dailies; } }

		private void OnClosePressed()
		{
            HideView();
		}

		public void HideView(bool gamePaused = false)
		{
			DailiesUIView.gameObject.SetActive(false);

			if (ViewHidden != null)
				ViewHidden(this);
		}

		public void ShowView()
		{
			DailiesUIView.gameObject.SetActive(true);

			SetupRewards();

			if (ViewShown != null)
				ViewShown(this);
		}

		public void SetupRewards()
		{
			// Handlers are attached before the request and removed by whichever callback runs, so
			// repeated ShowView calls do not stack subscriptions once a response has arrived.
			dailiesService.DailyRewardCalendarsReceived += onDailyRewardCalendarsReceived;
			dailiesService.DailyRewardCalendarsFailed += onDailyRewardsCalendarFailed;

			dailiesService.GetDailyRewardCalendars();
		}

		private void onDailyRewardsCalendarFailed()
		{
			dailiesService.DailyRewardCalendarsReceived -= onDailyRewardCalendarsReceived;
			dailiesService.DailyRewardCalendarsFailed -= onDailyRewardsCalendarFailed;

			HideView(false);
		}

		private void onDailyRewardCalendarsReceived(DailyRewardCalendarModel[] calendars)
		{
			dailiesService.DailyRewardCalendarsReceived -= onDailyRewardCalendarsReceived;
			dailiesService.DailyRewardCalendarsFailed -= onDailyRewardsCalendarFailed;

			this.dailyRewardCalendars = calendars;
			dailiesProgressModelClone = playerModel.DailiesProgressModel.Clone();
			currentCalendarProgressModel = dailiesProgressModelClone.GetCurrentMonthlyCalendarProgressModel();

			// No progress for a monthly calendar yet, so the player starts on the first monthly
			// calendar with a fresh progress entry added to the clone.
			if (currentCalendarProgressModel == null)
			{
				currentCalendar = DailyRewardCalendarModel.GetFirstMonthlyCalendar(dailyRewardCalendars);
				currentCalendarProgressModel = new CalendarProgressModel();
				currentCalendarProgressModel.CalendarID = currentCalendar.ID;
				dailiesProgressModelClone.CalendarProgressModels.Add(currentCalendarProgressModel);
			}
			else
			{
				currentCalendar = DailyRewardCalendarModel.GetCalendarByID(currentCalendarProgressModel.CalendarID, dailyRewardCalendars);
			}

			playfabTimeService.TimestampReceived += onServerTimestampReceived;
			playfabTimeService.TimestampError += onServerTimestampError;

			playfabTimeService.GetTimestamp();
		}

		private void onServerTimestampError(string errorMessage)
		{
			playfabTimeService.TimestampReceived -= onServerTimestampReceived;
			playfabTimeService.TimestampError -= onServerTimestampError;

			UnityEngine.Debug.LogError("Couldn't get server timestamp: " + errorMessage);

			HideView(false);
		}

		private void onServerTimestampReceived(DateTime serverDateTime)
		{
			playfabTimeService.TimestampReceived -= onServerTimestampReceived;
			playfabTimeService.TimestampError -= onServerTimestampError;

			this.serverDateTime = serverDateTime;

			// Advances to the day that would be claimed next. For a 28-bundle calendar, day 28
			// wraps to day 1 of the next monthly calendar, and day 5 becomes day 6.
			if (currentCalendarProgressModel.Day_OneBased == currentCalendar.RewardBundleIDs.Length)
			{
				currentCalendarProgressModel.Day_OneBased = 1;
				currentCalendar = DailyRewardCalendarModel.GetNextMonthlyCalendar(currentCalendarProgressModel.CalendarID, dailyRewardCalendars);
				currentCalendarProgressModel.CalendarID = currentCalendar.ID;
			}
			else
			{
				currentCalendarProgressModel.Day_OneBased++;
			}

			setupCalendarRewards(currentCalendarProgressModel.IsValidClaimTime(serverDateTime));
		}

		private void setupCalendarRewards(bool isValidClaimTime)
		{
			LoadRewardViewsCMD loadRewardViewsCMD = new LoadRewardViewsCMD(currentCalendarProgressModel, currentCalendar, DailiesUIView.RewardsListView, isValidClaimTime, onCurrentRewardClaimed);
			loadRewardViewsCMD.Execute();

			// Nothing can be claimed, so completion is reported right after loading. Otherwise it
			// waits for the claim to finish.
			if (isValidClaimTime == false)
			{
				if (OnCompleteHandler != null)
					OnCompleteHandler();
			}
		}

		private void onCurrentRewardClaimed(RewardListElemView rewardListElemView)
		{
			rewardListElemView.SetClaimed();
			// The next day's entry, if present, shows the come-back-tomorrow text.
			RewardListElemView nextListElemView = DailiesUIView.RewardsListView.GetListEntryByRewardDay(rewardListElemView.Day + 1);
			if (nextListElemView != null)
				nextListElemView.ShowComeBackText();

			// The claim time and the advanced day are committed to the player before the server
			// claim is sent. Only the success event is subscribed for the claim.
			currentCalendarProgressModel.LastRewardClaimTime = serverDateTime;
			playerModel.DailiesProgressModel = dailiesProgressModelClone;

			dailiesService.DailyRewardClaimed += onDailyRewardClaimed;
			dailiesService.ClaimDailyReward();
		}

		private void onDailyRewardClaimed(RawGrantedItem[] rawGrantedItems)
		{
			dailiesService.DailyRewardClaimed -= onDailyRewardClaimed;


			double goldAmount = 0;
			double xpAmount = 0;
			int gemCount = 0;
			int starPointBonusCount = 0;

			for (int i = 0; i < rawGrantedItems.Length; i++)
			{
				RawGrantedItem rawGrantedItem = rawGrantedItems[i];
				ItemModel itemModel = catalogModel.GetItemByID(rawGrantedItems[i].ItemID);

				// Bundles add their currency amounts to the running totals. Other items are cloned
				// with the server's instance ID and stack count, then added to the inventory.
				if (itemModel.ItemType == ItemType.Bundle)
				{
					BundleItemModel bundleModel = itemModel as BundleItemModel;
					goldAmount += bundleModel.GoldAmount;
					xpAmount += bundleModel.XpBoostAmount;
					gemCount += bundleModel.GemAmount;
					starPointBonusCount += bundleModel.StarPointsAmount;
				}
				else
				{
					ItemModel itemModelClone = itemModel.Clone();
					itemModelClone.InstanceID = rawGrantedItem.InstanceID;
					itemModelClone.StackedCount = ItemCollection.GetUsesIncremented_PlayfabBug(playerModel.InventoryModel, itemModelClone.ID, rawGrantedItem.UsesIncrementedBy, rawGrantedItem.RemainingUses);

					playerModel.InventoryModel.AddItemWithStackCount(itemModelClone);
				}
			}

			// The same level-based scaling that the list used for display, applied to gold and XP
			// only.
			goldAmount = DailiesConstants.ScaleDailiesCurrencyReward(goldAmount, playerModel.PlayerLevelModel.Level);
			xpAmount = DailiesConstants.ScaleDailiesCurrencyReward(xpAmount, playerModel.PlayerLevelModel.Level);

			playerModel.InventoryModel.GoldCurrencyAmount += goldAmount;
			playerModel.PlayerLevelModel.AddExperience(xpAmount);
			playerModel.InventoryModel.GemsCurrencyAmount += gemCount;
			playerModel.InventoryModel.TotalStarPointsCurrency += starPointBonusCount;

			// A save is requested only when gold or XP were granted.
			if (goldAmount > 0 || xpAmount > 0)
				saveGameController.SaveGame();

			if (OnCompleteHandler != null)
				OnCompleteHandler();
		}
	}
}
