/*
 * Fills the daily rewards list from one calendar. Each bundle ID becomes a list entry marked as
 * claimed, current or upcoming, and a currency or item view is spawned into it. numItemsToSpawn
 * counts entries still pending: a spawn callback or a skipped bundle lowers it. When it reaches
 * zero, the list is shown and then scrolled to centre the current day. bundleContainsSingleItem
 * decides whether a bundle has exactly one reward type, which ID it is and how many.
 */
using CoRoutine;
using Currency;
using Currency.Commands;
using DIFramework;
using Dailies;
using Inventory.Bundle;
using Inventory.Chests;
using Player;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Inventory;
using Inventory.Commands;

namespace UI.Dailies.Commands
{
	/// <summary>
	/// Doesn't support a bundle with a number or mixture of item types.
	/// </summary>
	public class LoadRewardViewsCMD
	{
		private CalendarProgressModel calendarProgressModel;
		private DailyRewardCalendarModel dailyRewardCalendarModel;
		private RewardsListView rewardsListView;
		private bool isValidClaimTime;
		private Action<RewardListElemView> onCurrentRewardClaimedHandler;
		private CatalogModel catalogModel;
		/// <summary>
		/// Starts at the number of bundle IDs and only decreases. The list is revealed only when it
		/// reaches zero, so every path for an entry must decrement it exactly once.
		/// </summary>
		private int numItemsToSpawn;
		/// <summary>
		/// Scratch list reused by bundleContainsSingleItem and cleared on each call.
		/// </summary>
		private List<string> uniqueItemIDs = new List<string>();
		/// <summary>
		/// The current day's entry, kept so the scroll can centre on it once all views exist.
		/// </summary>
		private RewardListElemView highlightedListElemView;
		private CoRoutineRunner coRoutineRunner;
		private PlayerModel playerModel;


		/// <summary>
		/// Constructor.
		/// </summary>
		public LoadRewardViewsCMD(CalendarProgressModel calendarProgressModel, DailyRewardCalendarModel dailyRewardCalendarModel, RewardsListView rewardsListView, bool isValidClaimTime, Action<RewardListElemView> onCurrentRewardClaimedHandler)
		{
			this.calendarProgressModel = calendarProgressModel;
			this.dailyRewardCalendarModel = dailyRewardCalendarModel;
			this.rewardsListView = rewardsListView;
			this.isValidClaimTime = isValidClaimTime;
			this.onCurrentRewardClaimedHandler = onCurrentRewardClaimedHandler;

			catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
			playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
		}

		/// <summary>
		/// Execute this command.
		/// </summary>
		public void Execute()
		{
			numItemsToSpawn = dailyRewardCalendarModel.RewardBundleIDs.Length;

			for (int i = 0; i < dailyRewardCalendarModel.RewardBundleIDs.Length; i++)
			{
				string uniqueItemID = null;
				bool isCurrency = false;
				double count = 0;
				// Bundle index 0 is day 1.
				int day = i + 1;
				BundleItemModel bundleItemModel = catalogModel.GetItemByID(dailyRewardCalendarModel.RewardBundleIDs[i]) as BundleItemModel;

				if (bundleItemModel == null)
				{
					Debug.LogError("Couldn't find a reward bundle with ID: " + dailyRewardCalendarModel.RewardBundleIDs[i]);
					// A bundle that is missing or mixed still counts as handled, so a bad entry
					// cannot keep the list hidden forever.
					numItemsToSpawn--;
					checkAllItemsSpawned();
				}
				else if (bundleContainsSingleItem(bundleItemModel, out uniqueItemID, out isCurrency, out count) == false)
				{
					Debug.LogError("Reward bundle must contain exactly 1 item or currency type: ID = " + bundleItemModel.ID);
					numItemsToSpawn--;
					checkAllItemsSpawned();
				}
				else
				{
					// With Day_OneBased 3, day 3 is highlighted and days 1 and 2 show as claimed.
					bool highlightCurrent = calendarProgressModel.Day_OneBased == day;
					bool claimed = day < calendarProgressModel.Day_OneBased;
					// Only the current day can be claimable, and only when the claim time is
					// valid.
					bool isClaimable = isValidClaimTime == false ? false : highlightCurrent;

					// Gold and XP counts are scaled by player level for display. Gems and star
					// points are shown unscaled.
					if (uniqueItemID == "GC" || uniqueItemID == "XP")
						count = DailiesConstants.ScaleDailiesCurrencyReward(count, playerModel.PlayerLevelModel.Level);

					RewardListElemView rewardListElemView = rewardsListView.AddEntry(bundleItemModel.ID, count, day, highlightCurrent, isClaimable, claimed);

					if (highlightCurrent)
					{
						highlightedListElemView = rewardListElemView;

						// The claim handler is attached only to the current entry, and only when
						// it can be claimed.
						if (isValidClaimTime)
							rewardListElemView.ClaimClicked += onCurrentRewardClaimedHandler;
					}

					buildMeshViewForBundleItem(uniqueItemID, isCurrency, rewardListElemView);
				}
			}

			// With no bundles the loop never reaches checkAllItemsSpawned, so it is called here to
			// reveal the empty list.
			if (dailyRewardCalendarModel.RewardBundleIDs.Length == 0)
				checkAllItemsSpawned();
		}

		private void buildMeshViewForBundleItem(string itemID, bool isCurrency, RewardListElemView rewardListElemView)
		{
			if (isCurrency)
			{
				SpawnCurrencyViewCMD spawnCurrencyViewCMD = new SpawnCurrencyViewCMD(itemID, DailiesUIView.VIEW_PREFAB_NAME, onCurrencyMeshSpawned, rewardListElemView.CurrencyContainer);
				spawnCurrencyViewCMD.Execute();
			}
			else
			{
				ItemModel itemModel = catalogModel.GetItemByID(itemID);
				// Chests go in the chest slot; every other item type goes in the card slot.
				Transform parent = itemModel is ChestItemModel ? rewardListElemView.ChestContainer : rewardListElemView.CardContainer;

				SpawnItemViewFromTypeCMD spawnItemViewFromTypeCMD = new SpawnItemViewFromTypeCMD(itemModel, DailiesUIView.VIEW_PREFAB_NAME, onItemMeshSpawned, parent);
				spawnItemViewFromTypeCMD.Execute();
			}
		}

		private void onItemMeshSpawned(GameObject itemView, ItemModel itemModel)
		{
			numItemsToSpawn--;

			// Only card views have this component, so other item views skip the rim change.
			var meshView = itemView.GetComponent<Inventory.BuffCards.ItemCardView>();
			if(meshView != null)
			{
				meshView.SetRimEffectEnabled(false);
			}

			checkAllItemsSpawned();
		}

		private void onCurrencyMeshSpawned(CurrencyView currencyView, string itemID)
		{
			numItemsToSpawn--;

			checkAllItemsSpawned();
		}

		/// <summary>
		/// Item IDs are counted first, with repeats adding to count. Each positive currency amount
		/// then adds one more type and overwrites the ID and count. ["A","A","A"] gives "A" × 3.
		/// GoldAmount 500 alone gives "GC" × 500. One item plus gold gives two types and returns
		/// false.
		/// </summary>
		private bool bundleContainsSingleItem(BundleItemModel bundleItemModel, out string uniqueItemID, out bool isCurrency, out double count)
		{
			int uniqueCount = 0;
			uniqueItemID = string.Empty;
			isCurrency = false;
			count = 0;

			uniqueItemIDs.Clear();

			if (bundleItemModel.ItemIDs != null)
			{
				for (int i = 0; i < bundleItemModel.ItemIDs.Length; i++)
				{
					if (uniqueItemIDs.Contains(bundleItemModel.ItemIDs[i]) == false)
					{
						uniqueItemIDs.Add(bundleItemModel.ItemIDs[i]);

						count = 1;
						uniqueCount++;
						uniqueItemID = bundleItemModel.ItemIDs[i];
					}
					else
					{
						count++;
					}

					// Returns as soon as a second distinct item ID appears; currency amounts are
					// not checked then.
					if (uniqueCount > 1)
						return false;
				}
			}

			// Currency means no item IDs were found. A bundle with no items and no currency also
			// sets this, but then returns false.
			isCurrency = uniqueCount == 0;

			if (bundleItemModel.XpBoostAmount > 0)
			{
				uniqueCount++;
				count = bundleItemModel.XpBoostAmount;
				uniqueItemID = "XP";
			}

			if (bundleItemModel.GoldAmount > 0)
			{
				uniqueCount++;
				count = bundleItemModel.GoldAmount;
				uniqueItemID = "GC";
			}

			if (bundleItemModel.GemAmount > 0)
			{
				uniqueCount++;
				count = bundleItemModel.GemAmount;
				uniqueItemID = "GM";
			}

			if (bundleItemModel.StarPointsAmount > 0)
			{
				uniqueCount++;
				count = bundleItemModel.StarPointsAmount;
				uniqueItemID = "SP";
			}

			return uniqueCount == 1;
		}

		/// <summary>
		/// Runs after each view spawns or entry is skipped, or at the end of Execute when the calendar is empty.
		/// </summary>
		private void checkAllItemsSpawned()
		{
			if (numItemsToSpawn > 0)
				return;

			// Forces the layout to update before the entries' positions are read.
			Canvas.ForceUpdateCanvases();

			if (highlightedListElemView != null)
				coRoutineRunner.StartCoroutine(alignSelectedAfterDelay());

			rewardsListView.ShowRewards();
		}

		private IEnumerator alignSelectedAfterDelay()
		{
			// Waits one frame before reading the highlighted entry's position.
			yield return null;

			RectTransform listElemRectTrans = highlightedListElemView.GetComponent<RectTransform>();
			// Puts the entry's centre point at the middle of the viewport. An entry at x 600 in a
			// 400-wide viewport moves the content to x -400.
			float centeredX = -listElemRectTrans.localPosition.x + rewardsListView.ScrollRect.viewport.rect.width * 0.5f;
			Vector3 centeredPos = rewardsListView.ScrollRect.content.localPosition;
			centeredPos.x = centeredX;
			rewardsListView.ScrollRect.content.localPosition = centeredPos;
		}
	}
}
