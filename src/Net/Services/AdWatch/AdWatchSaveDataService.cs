/*
 * Reads and writes the player's ad watch data as one string under a single PlayFab user data key.
 * Reads always call back: a missing key or any request error both give
 * AdWatchDataModel.FromRaw(null). Saves pass null callbacks, so their outcome is not reported.
 */
using System;
using System.Collections.Generic;
using Net.Connection;
using PlayFab;
using PlayFab.ClientModels;
using Player;

namespace Net.Services.AdWatch
{
	public class AdWatchSaveDataService
	{
		const string AD_WATCH_DATA_KEY = "AdWatchData";

		private PlayFabConnection connection;

		public AdWatchSaveDataService(PlayFabConnection connection)
		{
			this.connection = connection;
		}

		public void GetPlayerAdWatchDataModel(Action<AdWatchDataModel> onCompleteHandler)
		{
			PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = new List<string>() { AD_WATCH_DATA_KEY } },
				result => { onCompleteHandler(AdWatchDataModel.FromRaw(result.Data.ContainsKey(AD_WATCH_DATA_KEY) == true ? result.Data[AD_WATCH_DATA_KEY].Value : null));},
				error => { onCompleteHandler(AdWatchDataModel.FromRaw(null)); });
		}

		public void SavePlayerAdWatchDataModel(AdWatchDataModel playerAdWatchDataModel)
		{
			// The model is stored through its ToString output.
			PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string>() { { AD_WATCH_DATA_KEY, playerAdWatchDataModel.ToString() } } }, null, null);
		}
	}
}
