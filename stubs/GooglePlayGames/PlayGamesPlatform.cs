// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform and its client configuration).
// Keeps what it is told: authenticating signs the local player in and answers success (unless the
// stand-in-only SignInFails is set), the server auth code is derived from the local player id,
// reported achievement progress is kept by id for the account (and printed) and answers
// LoadAchievements on the next frame, and saved games live in memory. Everything is forgotten when
// the engine is reset.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesClientConfiguration
	{
		private PlayGamesClientConfiguration() { }

		public class Builder
		{
			public Builder AddOauthScope(string scope) { return this; }

			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}

	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform instance;

		// Kept by Google Play for the account, so a new instance (InitializeInstance) still has it.
		private static readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		private readonly SavedGameClient savedGames;
		private bool authenticated;

		static PlayGamesPlatform()
		{
			Engine.Resetting += () =>
			{
				instance = null;
				progress.Clear();
				DebugLogEnabled = false;
				SignInFails = false;
				LocalPlayerId = DefaultPlayerId;
			};
		}

		private PlayGamesPlatform() { savedGames = new SavedGameClient(() => authenticated); }

		private const string DefaultPlayerId = "stand-in-player";

		/// <summary>Stand-in only: when set, Authenticate answers failure and leaves the player signed out.</summary>
		public static bool SignInFails { get; set; }

		/// <summary>Stand-in only: the local player's id, from which the server auth code is made.</summary>
		public static string LocalPlayerId { get; set; } = DefaultPlayerId;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance = new PlayGamesPlatform(); }

		public static PlayGamesPlatform Activate() { return Instance; }

		public ISavedGameClient SavedGame { get { return savedGames; } }

		public void Authenticate(Action<bool, string> callback, bool silent)
		{
			authenticated = !SignInFails;
			callback(authenticated, authenticated ? null : "Authentication failed");
		}

		public bool IsAuthenticated() { return authenticated; }

		public void SignOut() { authenticated = false; }

		/// <summary>The code is "auth-" followed by the local player id.</summary>
		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
		{
			if (authenticated) callback(CommonStatusCodes.Success, "auth-" + LocalPlayerId);
			else callback(CommonStatusCodes.SignInRequired, null);
		}

		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			if (authenticated)
			{
				PlayGamesPlatform.progress[achievementId] = progress;
				Debug.Log("Google Play Games: achievement " + achievementId + " at " + progress + "%");
			}
			if (callback != null) callback(authenticated);
		}

		/// <summary>Answers, on the next frame, the achievements that were reported, with their progress.</summary>
		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] achievements = progress.Select(p => (IAchievement)new ReportedAchievement(p.Key, p.Value)).ToArray();
			Action answer = null;
			answer = () =>
			{
				Engine.Tick -= answer;
				callback(achievements);
			};
			Engine.Tick += answer;
		}

		/// <summary>Stand-in only: the progress last reported for an achievement, or null.</summary>
		public double? GetReportedProgress(string achievementId)
		{
			double value;
			return progress.TryGetValue(achievementId, out value) ? value : (double?)null;
		}
	}

	internal class ReportedAchievement : IAchievement
	{
		public ReportedAchievement(string id, double percentCompleted)
		{
			this.id = id;
			this.percentCompleted = percentCompleted;
		}

		public string id { get; }
		public double percentCompleted { get; }
		public bool completed { get { return percentCompleted >= 100.0; } }
	}
}
