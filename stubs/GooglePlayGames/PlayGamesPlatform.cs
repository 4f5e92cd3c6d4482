// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform and its client configuration).
// Keeps what it is told: authenticating signs the local player in and answers success (unless the
// stand-in-only SignInFails is set), the server auth code is derived from the local player id,
// reported achievement progress is kept by id, and saved games live in memory. Everything is
// forgotten when the engine is reset.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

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

		private readonly Dictionary<string, double> progress = new Dictionary<string, double>();
		private readonly SavedGameClient savedGames;
		private bool authenticated;

		static PlayGamesPlatform()
		{
			Engine.Resetting += () =>
			{
				instance = null;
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
			if (authenticated) this.progress[achievementId] = progress;
			if (callback != null) callback(authenticated);
		}

		/// <summary>Stand-in only: the progress last reported for an achievement, or null.</summary>
		public double? GetReportedProgress(string achievementId)
		{
			double value;
			return progress.TryGetValue(achievementId, out value) ? value : (double?)null;
		}
	}
}
