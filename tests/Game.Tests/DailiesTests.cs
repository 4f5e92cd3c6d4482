/*
 * Tests the daily reward calendar. The server's read-only "daily" record starts with two
 * comma-separated numbers, a calendar index and the claimed day, followed by a date. Claiming day
 * 1 of calendar 0 writes "0,1,". When the record is rewritten between sessions, the next session
 * reads it at sign-in and offers the next calendar.
 */
using System;
using System.IO;
using System.Linq;
using DIFramework;
using Player;
using Tutorial;
using UI.Dailies;
using UnityEngine;
using Xunit;
using GameHost = Host.GameHost;
using Server = PlayFab.Server;

namespace Game.Tests
{
	public class DailiesTests : GameTest
	{
		[Fact]
		public void TodaysRewardIsClaimedOnceAndItsGoldArrives()
		{
			PlayerModel player = StartWithDailiesUnlocked(Host);
			double gold = player.InventoryModel.GoldCurrencyAmount;
			// Gold is read before the window opens, so the claim's 1000 is the only change.
			OpenDailies(Host);

			Host.Click("claimButton");
			Host.Wait(2f);
			Assert.Equal(gold + 1000, player.InventoryModel.GoldCurrencyAmount);
			Assert.StartsWith("0,1,", Server.Session().ReadOnlyData["daily"].Value);

			Host.Click("CloseButton");
			OpenDailies(Host);
			// Reopened after the claim, the window no longer shows the claim button.
			Assert.DoesNotContain("claimButton", Host.Show());
		}

		[Fact]
		public void AfterTheCalendarsLastDayTheNextSessionOffersTheNextCalendarsFirstDay()
		{
			StartWithDailiesUnlocked(Host);
			// Records calendar 0, day 5, dated one day back in UTC, so the new session sees the
			// last claim as made yesterday.
			Server.SetData(Server.Session().ReadOnlyData, "daily", "0,5," + DateTime.UtcNow.AddDays(-1).ToShortDateString());
			PlayFab.Players.Save();
			// The first session is reset and a second host is started, as the game starts again.
			Engine.Reset();
			GameHost nextSession = new GameHost(TextWriter.Null);
			PlayerModel player = StartWithDailiesUnlocked(nextSession);
			OpenDailies(nextSession);

			// The first day offered is day 1 of the next calendar, with daily_xp.
			RewardListElemView first = UnityEngine.Object.FindObjectsOfType<RewardListElemView>().First(e => e.Day == 1);
			Assert.Equal("daily_xp", first.BundleItemID);
			nextSession.Click("claimButton");
			nextSession.Wait(2f);

			Assert.StartsWith("1,1,", Server.Session().ReadOnlyData["daily"].Value);
			// The client model serializes the same calendar and day that the server stored.
			Assert.StartsWith("1,1,", player.DailiesProgressModel.ToRaw());
		}

		private static PlayerModel StartWithDailiesUnlocked(GameHost host)
		{
			host.Start();
			host.Wait(20f);
			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			// Completing this step on the loaded player is what the tests rely on to reach the
			// DailyRewardsButton.
			player.TutorialProgressData.CompleteStep(TutorialStep.OPEN_CHEST_7);
			return player;
		}

		private static void OpenDailies(GameHost host)
		{
			host.Click("DailyRewardsButton");
			host.Wait(2f);
		}
	}
}
