using System;
using System.Collections.Generic;
using Platforms;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Assets.AchievementManager
{
	/// <summary>
	/// Reports achievement progress to Google Play Games through the platform account's Google
	/// Play extension, under the achievement's key. The achievements' state comes from what Google
	/// Play was told: AchievementList is updated from it when it arrives, and PlayerStatsUpdated is
	/// then raised.
	/// </summary>
	public class AchievementController
	{
		public event Action PlayerStatsUpdated;

		/// <summary>
		/// Keyed by achievement key, the achievement's id on Google Play.
		/// </summary>
		public Dictionary<string, Achievement> AchievementList { get; private set; }

		private readonly GooglePlayWrapper googlePlay;

		/// <summary>
		/// Asks Google Play for the achievements straight away; the answer comes later. Without
		/// Google Play on this device nothing is asked or reported.
		/// </summary>
		public AchievementController(PlatformAccount platformAccount, Dictionary<string, Achievement> achievements)
		{
			AchievementList = achievements;
			GooglePlayPlatformAccount googlePlayAccount = platformAccount.GetExtension<GooglePlayPlatformAccount>();
			googlePlay = googlePlayAccount != null ? googlePlayAccount.GooglePlay : null;
			if (googlePlay != null)
			{
				googlePlay.LoadAchievements(onAchievementsLoaded);
			}
		}

		/// <summary>
		/// Progress is indicateValue out of maxValue, reported as a percentage; a maxValue of 0
		/// means complete.
		/// </summary>
		public void AddAchievementItemToQueue(string achievementKey, uint indicateValue, uint maxValue)
		{
			if (googlePlay == null)
			{
				return;
			}
			double percent = maxValue == 0 ? 100.0 : Math.Min(100.0, indicateValue * 100.0 / maxValue);
			googlePlay.ReportProgress(achievementKey, percent, success =>
			{
				if (!success)
				{
					Debug.LogWarning("Google Play did not take the progress of achievement " + achievementKey + ".");
				}
			});
		}

		private void onAchievementsLoaded(IAchievement[] achievements)
		{
			for (int i = 0; i < achievements.Length; i++)
			{
				Achievement achievement;
				if (AchievementList.TryGetValue(achievements[i].id, out achievement))
				{
					achievement.Achieved = achievements[i].completed;
				}
			}

			if (PlayerStatsUpdated != null)
			{
				PlayerStatsUpdated();
			}
		}
	}
}
