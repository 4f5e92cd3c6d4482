/*
 * Checks the level-reach achievement from both sides. Levelling up in play reports full progress
 * to Google Play Games and marks the achievement asset completed. Progress that Google Play Games
 * already holds marks the asset completed at start, even for a level-0 player.
 */
using GooglePlayGames;
using GuildQuestAchievements;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AchievementTests : GameTest
	{
		/// <summary>
		/// Resources path of the achievement asset whose completed flag both tests read.
		/// </summary>
		private const string REACH_LEVEL = "Achievements/Level/ReachLevel_GuildQuestAchievementModel";

		[Fact]
		public void ReachingLevelFiveReportsTheAchievementToGooglePlay()
		{
			Host.Start();
			Host.Wait(20f);
			PlayerLevelModel level = AppContext.Container.GetRegisteredInstance<PlayerModel>().PlayerLevelModel;

			level.AddExperience(level.GetExperienceNeeded(5));

			Assert.True(level.Level >= 4);
			Assert.Equal(100.0, PlayGamesPlatform.Instance.GetReportedProgress("ReachLevel"));
			Assert.True(Resources.Load<GuildQuestAchievementModel>(REACH_LEVEL).completed);
		}

		[Fact]
		public void AnAchievementThatGooglePlayHoldsAsCompleteStartsCompleted()
		{
			// Progress is reported before the host starts, so it is there when sign-in reads it.
			PlayGamesPlatform.Instance.Authenticate((success, error) => { }, true);
			PlayGamesPlatform.Instance.ReportProgress("ReachLevel", 100.0, null);

			Host.Start();
			Host.Wait(20f);

			Assert.Equal(0, AppContext.Container.GetRegisteredInstance<PlayerModel>().PlayerLevelModel.Level);
			Assert.True(Resources.Load<GuildQuestAchievementModel>(REACH_LEVEL).completed);
		}
	}
}
