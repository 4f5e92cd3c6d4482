/*
 * Editor-created asset holding the server environment, platform data version and PlayFab title
 * version, loaded from Resources at boot.
 */
using System;
using UnityEngine;

namespace Boot
{
	[Serializable]
	[CreateAssetMenu(fileName = "ServerEnvConfig", menuName = "GuildQuest/ServerEnvConfig", order = 1)]
	public class ServerEnvConfig : ScriptableObject
	{
		// file lives in the Resources folder
		public const string SERVER_ENV_CONFIG_RESOURCE_PATH = "Config/ServerEnvConfig";

		public GameServerENV ServerEnvironment;
		/// <summary>
		/// Becomes the store id suffix, e.g. "01" gives "store-01".
		/// </summary>
		public string PlatformDataVersion = "01";
		public string PlayFabTitleVersion = "01";
	}
}
