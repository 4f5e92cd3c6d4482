/*
 * Maps each server environment to its PlayFab title id and cloud script revision option.
 * BootSceneView indexes this map with the environment chosen in ServerEnvConfig.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;

namespace Boot
{
	public struct GameServernENVDetails
	{
		// Constructor
		public GameServernENVDetails(string titleId, CloudScriptRevisionOption cloudScriptRevision)
		{
			TitleId = titleId;
			CloudScriptRevision = cloudScriptRevision;
		}

		public string TitleId;
		public CloudScriptRevisionOption CloudScriptRevision;
	}

	public static class GameServerENVConstants
	{
		/// <summary>
		/// The three entries differ only in title id; each uses the Live cloud script revision.
		/// </summary>
		public static readonly Dictionary<GameServerENV, GameServernENVDetails> GAMER_SERVER_ENVIRONEMNT_MAP = new Dictionary<GameServerENV, GameServernENVDetails>()
		{
			{GameServerENV.dev, new GameServernENVDetails("DEV_TITLE_ID", CloudScriptRevisionOption.Live) },
			{GameServerENV.staging, new GameServernENVDetails("STAGING_TITLE_ID", CloudScriptRevisionOption.Live) },
			{GameServerENV.live, new GameServernENVDetails("LIVE_TITLE_ID", CloudScriptRevisionOption.Live)}
		};

	}
}
