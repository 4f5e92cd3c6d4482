using System;
using System.Collections.Generic;
using Platforms;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.AchievementManager
{
	/// <summary>
	/// Reports achievement progress to Google Play Games through the platform account's Google
	/// Play extension, one report at a time in the order queued. The keys of the achievements
	/// completed so far are kept in the player's PlayFab data; AchievementList is updated from it
	/// when it arrives, and PlayerStatsUpdated is then raised.
	/// </summary>
	public class AchievementController
	{
		/// <summary>
		/// The player data key holding the completed achievement keys, comma separated.
		/// </summary>
		public const string COMPLETED_ACHIEVEMENTS_DATA_KEY = "CompletedAchievements";
		private const char KEY_SEPARATOR = ',';

		public event Action PlayerStatsUpdated;

		/// <summary>
		/// Keyed by achievement key. An achievement without an Id is reported to Google Play under
		/// its key.
		/// </summary>
		public Dictionary<string, Achievement> AchievementList { get; private set; }

		private readonly GooglePlayPlatformAccount googlePlayAccount;
		private readonly Queue<QueuedProgress> queuedProgress = new Queue<QueuedProgress>();
		private bool isReporting;

		/// <summary>
		/// Asks PlayFab for the completed achievements straight away; the answer comes later.
		/// </summary>
		public AchievementController(PlatformAccount platformAccount, Dictionary<string, Achievement> achievements)
		{
			AchievementList = achievements;
			googlePlayAccount = platformAccount != null ? platformAccount.GetExtension<GooglePlayPlatformAccount>() : null;

			GetUserDataRequest request = new GetUserDataRequest { Keys = new List<string> { COMPLETED_ACHIEVEMENTS_DATA_KEY } };
			PlayFabClientAPI.GetUserData(request, onCompletedAchievementsReceived, onCompletedAchievementsFailed);
		}

		/// <summary>
		/// Progress is indicateValue out of maxValue; a maxValue of 0 means complete. Reaching
		/// the maximum completes the achievement once Google Play accepts the report. Progress
		/// for an achievement already completed, or with no Google Play on this device, is
		/// dropped.
		/// </summary>
		public void AddAchievementItemToQueue(string achievementKey, uint indicateValue, uint maxValue)
		{
			queuedProgress.Enqueue(new QueuedProgress(achievementKey, indicateValue, maxValue));
			if (!isReporting)
			{
				reportNext();
			}
		}

		private void reportNext()
		{
			while (queuedProgress.Count > 0)
			{
				QueuedProgress progress = queuedProgress.Dequeue();

				Achievement achievement;
				AchievementList.TryGetValue(progress.AchievementKey, out achievement);
				if (achievement != null && achievement.Achieved)
				{
					continue;
				}
				if (googlePlayAccount == null || googlePlayAccount.GooglePlay == null)
				{
					Debug.LogWarning("No Google Play account to report achievement " + progress.AchievementKey + " to. Ignoring.");
					continue;
				}

				string achievementId = (achievement != null && !string.IsNullOrEmpty(achievement.Id)) ? achievement.Id : progress.AchievementKey;
				// Google Play takes progress as a percentage.
				double percent = progress.MaxValue == 0 ? 100.0 : Math.Min(100.0, progress.IndicateValue * 100.0 / progress.MaxValue);

				isReporting = true;
				googlePlayAccount.GooglePlay.ReportProgress(achievementId, percent, success => onProgressReported(progress.AchievementKey, percent, success));
				return;
			}
			isReporting = false;
		}

		private void onProgressReported(string achievementKey, double percent, bool success)
		{
			if (!success)
			{
				Debug.LogWarning("Google Play did not take the progress of achievement " + achievementKey + ".");
			}
			else if (percent >= 100.0)
			{
				Achievement achievement;
				if (!AchievementList.TryGetValue(achievementKey, out achievement))
				{
					achievement = new Achievement(null, achievementKey);
					AchievementList.Add(achievementKey, achievement);
				}
				achievement.Achieved = true;
				saveCompletedAchievements();
			}
			reportNext();
		}

		private void onCompletedAchievementsReceived(GetUserDataResult result)
		{
			UserDataRecord record;
			if (result.Data != null && result.Data.TryGetValue(COMPLETED_ACHIEVEMENTS_DATA_KEY, out record) && !string.IsNullOrEmpty(record.Value))
			{
				string[] completedKeys = record.Value.Split(KEY_SEPARATOR);
				for (int i = 0; i < completedKeys.Length; i++)
				{
					Achievement achievement;
					if (AchievementList.TryGetValue(completedKeys[i], out achievement))
					{
						achievement.Achieved = true;
					}
				}
			}

			if (PlayerStatsUpdated != null)
			{
				PlayerStatsUpdated();
			}
		}

		private void onCompletedAchievementsFailed(PlayFabError error)
		{
			Debug.LogWarning("Failed to get the completed achievements: " + error.ErrorMessage);
		}

		private void saveCompletedAchievements()
		{
			List<string> completedKeys = new List<string>();
			foreach (KeyValuePair<string, Achievement> entry in AchievementList)
			{
				if (entry.Value.Achieved)
				{
					completedKeys.Add(entry.Key);
				}
			}

			UpdateUserDataRequest request = new UpdateUserDataRequest
			{
				Data = new Dictionary<string, string> { { COMPLETED_ACHIEVEMENTS_DATA_KEY, string.Join(KEY_SEPARATOR.ToString(), completedKeys) } }
			};
			PlayFabClientAPI.UpdateUserData(request, null, error => Debug.LogWarning("Failed to save the completed achievements: " + error.ErrorMessage));
		}

		private struct QueuedProgress
		{
			public string AchievementKey;
			public uint IndicateValue;
			public uint MaxValue;

			public QueuedProgress(string achievementKey, uint indicateValue, uint maxValue)
			{
				AchievementKey = achievementKey;
				IndicateValue = indicateValue;
				MaxValue = maxValue;
			}
		}
	}
}
