/*
 * Drives the theatre panel, where a boost is paid for either by watching an ad or with gems, and
 * checks the result on the HUD, in the player's models and in the server session. Each test goes
 * through StartAndOpenTheatre, which starts the host, marks OPEN_CHEST_7 complete and clicks
 * AddWatchButton. The last test does this twice, on a reset engine with a second host, so that the
 * stored next-showing date has to carry over into the new session.
 */
using System;
using System.IO;
using Ads;
using DIFramework;
using Inventory;
using Player;
using Tutorial;
using Xunit;
using GameHost = Host.GameHost;
using Server = PlayFab.Server;

namespace Game.Tests
{
	public class TheatreTests : GameTest
	{
		[Fact]
		public void ABoostByAdIsAppliedAndCountsDownOnTheHud()
		{
			PlayerModel player = StartAndOpenTheatre();
			Host.Click("RewardSelectionView/rewardListElemViewRef/button");
			Host.Wait(8f);

			Assert.True(player.ActiveItemBuffsCollection.IsBuffAppliedFromItem(Catalog("ab_explorer_explore")));
			// The timer may read 30m:0s or 29m:5Xs, since a few seconds of the wait can already
			// have counted down.
			Assert.Matches("AdWatchAndBuffButton/durationText \"(30m:0|29m:5\\d)s\"", Host.Show());
			Assert.True(AdWatchDataModel.FromRaw(Server.Session().Data["AdWatchData"].Value).NextShowingDate > DateTime.UtcNow);
			Assert.Equal(50, Server.Session().Balance("GM"));
		}

		[Fact]
		public void WithoutAdsABoostCostsConfirmedGems()
		{
			// With no ad fill the panel falls back to the gem price, which
			// confirmGemPurchaseButton accepts.
			AdService.HasFill = false;
			PlayerModel player = StartAndOpenTheatre();
			Host.Click("rewardListElemViewRef(Clone)/button");
			Host.Click("confirmGemPurchaseButton");
			Host.Wait(8f);

			Assert.True(player.ActiveItemBuffsCollection.IsBuffAppliedFromItem(Catalog("ab_zone0_gold")));
			Assert.Equal(40, Server.Session().Balance("GM"));
			// The server balance and the client's gem count must both land on 40.
			Assert.Equal(40, player.InventoryModel.GemsCurrencyAmount);
			Assert.StartsWith("2||", Server.Session().Data["AdWatchData"].Value);
		}

		[Fact]
		public void TooFewGemsShowTheMessageAndApplyNoBoost()
		{
			AdService.HasFill = false;
			PlayerModel player = StartAndOpenTheatre();
			player.InventoryModel.GemsCurrencyAmount = 5;
			Host.Click("rewardListElemViewRef(Clone)/button");
			Host.Wait(8f);

			Assert.Contains("notEnoughGemsMessage \"Not enough gems\"", Host.Show());
			Assert.False(player.ActiveItemBuffsCollection.IsBuffAppliedFromItem(Catalog("ab_zone0_gold")));
		}

		[Fact]
		public void AfterABoostTheNextSessionsTheatreCountsDownToTheNextShowing()
		{
			StartAndOpenTheatre();
			Host.Click("RewardSelectionView/rewardListElemViewRef/button");
			Host.Wait(8f);
			// Engine.Reset and a new host stand for a fresh launch, and TextWriter.Null discards
			// the second host's output.
			UnityEngine.Engine.Reset();
			GameHost nextSession = new GameHost(TextWriter.Null);

			StartAndOpenTheatre(nextSession);

			// The pattern accepts a countdown under an hour whose minutes begin with 4 or 5, and
			// the reward list stays hidden until the next showing.
			Assert.Matches("nextShowingLocalizedText \"Next showing in 0h : [45]m", nextSession.Show());
			Assert.DoesNotContain("rewardListElemViewRef", nextSession.Show());
		}

		private PlayerModel StartAndOpenTheatre(GameHost host = null)
		{
			// With no host given, the fixture's own Host is used.
			host = host ?? Host;
			host.Start();
			host.Wait(20f);
			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			player.TutorialProgressData.CompleteStep(TutorialStep.OPEN_CHEST_7);
			host.Click("AddWatchButton");
			host.Wait(5f);
			return player;
		}

		private static ItemModel Catalog(string id)
		{
			return AppContext.Container.GetRegisteredInstance<CatalogModel>().GetItemByID(id);
		}
	}
}
