/*
 * Holds the PlayFab title ID and sets it as the global PlayFab title ID when constructed.
 */
using PlayFab.ClientModels;
using CoRoutine;

namespace Net.Connection
{
	public class PlayFabConnection
	{
		public string TitleID{get; private set;}

		public PlayFabConnection(string titleID)
		{
			this.TitleID = titleID;
			PlayFab.PlayFabSettings.TitleId = this.TitleID;
		}
	}
}
