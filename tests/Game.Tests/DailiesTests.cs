using System;
using System.Linq;
using Dailies;
using DIFramework;
using Player;
using Tutorial;
using UI.Dailies;
using UnityEngine;
using Xunit;
using Server = PlayFab.Server;

namespace Game.Tests
{
	public class DailiesTests : GameTest
	{
		[Fact]
		public void TodaysRewardIsClaimedOnceAndItsGoldArrives()
		{
			PlayerModel player = StartWithDailiesUnlocked();
			double gold = player.InventoryModel.GoldCurrencyAmount;
			OpenDailies();

			Host.Click("claimButton");
			Host.Wait(2f);
			Assert.Equal(gold + 1000, player.InventoryModel.GoldCurrencyAmount);
			Assert.StartsWith("0,1,", Server.Session().ReadOnlyData["daily"].Value);

			Host.Click("CloseButton");
			OpenDailies();
			Assert.DoesNotContain("claimButton", Host.Show());
		}

		[Fact]
		public void AfterTheCalendarsLastDayTheNextCalendarStartsAtDayOne()
		{
			PlayerModel player = StartWithDailiesUnlocked();
			string lastDayClaimedYesterday = "0,5," + DateTime.UtcNow.AddDays(-1).ToShortDateString();
			Server.SetData(Server.Session().ReadOnlyData, "daily", lastDayClaimedYesterday);
			player.DailiesProgressModel = DailiesProgressModel.FromRaw(lastDayClaimedYesterday);
			OpenDailies();

			RewardListElemView first = UnityEngine.Object.FindObjectsOfType<RewardListElemView>().First(e => e.Day == 1);
			Assert.Equal("daily_xp", first.BundleItemID);
			Host.Click("claimButton");
			Host.Wait(2f);

			Assert.StartsWith("1,1,", Server.Session().ReadOnlyData["daily"].Value);
			Assert.StartsWith("1,1,", player.DailiesProgressModel.ToRaw());
		}

		private PlayerModel StartWithDailiesUnlocked()
		{
			Host.Start();
			Host.Wait(20f);
			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			player.TutorialProgressData.CompleteStep(TutorialStep.OPEN_CHEST_7);
			return player;
		}

		private void OpenDailies()
		{
			Host.Click("DailyRewardsButton");
			Host.Wait(2f);
		}
	}
}
