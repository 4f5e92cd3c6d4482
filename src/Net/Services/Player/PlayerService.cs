/*
 * Reads and writes one entry in the player's PlayFab user data, stored under a fixed key, and
 * reports each outcome through events. GetBundleExpiryTime and SetBundleExpiryTime each start an
 * asynchronous PlayFab client call and return at once. The private callbacks then raise the
 * matching success or failure event. Subscribe before calling: a result that arrives while no
 * handler is attached is dropped.
 */
using System;

using Net.Connection;

namespace Net.Services.Player
{
    public class PlayerService
    {
        public event Action BundleExpiryUpdated;
        public event Action BundleExpiryUpdateFailed;

        /// <summary>
        /// Time in UTC string.   If no expiry data exists, this will be null
        /// </summary>
        public event Action<string> BundleExpiryReceived;
        public event Action BundleExpiryGetFailed;


        private const string PLAYER_DATA_EXPIRY_BUNDLE_KEY = "BundleExpiryTimes";
        private PlayFabConnection connection;

        public PlayerService(PlayFabConnection connection)
        {
            this.connection = connection;
        }
		
		public void GetBundleExpiryTime()
		{
			PlayFab.ClientModels.GetUserDataRequest request = new PlayFab.ClientModels.GetUserDataRequest();
			// Only this one key is requested, so the result's Data holds just this entry or
			// nothing.
			request.Keys = new System.Collections.Generic.List<string>{PLAYER_DATA_EXPIRY_BUNDLE_KEY};
			PlayFab.PlayFabClientAPI.GetUserData(
				request, 
				onBundleExpiryReceived, 
				onBundleExpiryFailed);
		}

		private void onBundleExpiryFailed(PlayFab.PlayFabError error)
		{
			// The null checks avoid a NullReferenceException when no handler is subscribed.
			if(BundleExpiryGetFailed != null)
			{
				BundleExpiryGetFailed();
			}
		}

		private void onBundleExpiryReceived(PlayFab.ClientModels.GetUserDataResult result)
		{
			if(BundleExpiryReceived != null)
			{
				// Indexing without the ContainsKey check would throw KeyNotFoundException for a
				// player who has never stored this key. That is why the absent case maps to null.
				string expiryTime = (!result.Data.ContainsKey(PLAYER_DATA_EXPIRY_BUNDLE_KEY)) ? null : result.Data[PLAYER_DATA_EXPIRY_BUNDLE_KEY].Value;
				BundleExpiryReceived(expiryTime);
			}
		}
		
		public void SetBundleExpiryTime(string newExpiryPlayerDataValue)
		{
			PlayFab.ClientModels.UpdateUserDataRequest request = new PlayFab.ClientModels.UpdateUserDataRequest();
			request.Data = new System.Collections.Generic.Dictionary<string, string>();
			// The value is written exactly as given and replaces whatever was stored under the
			// same key.
			request.Data.Add(PLAYER_DATA_EXPIRY_BUNDLE_KEY, newExpiryPlayerDataValue);
			PlayFab.PlayFabClientAPI.UpdateUserData(
				request,
				onUpdateBundleExpiryTimeSuccess,
				onUpdateBundleExpiryTimeFail);
		}
		
		
		private void onUpdateBundleExpiryTimeFail (PlayFab.PlayFabError error)
		{
			if(BundleExpiryUpdateFailed != null)
			{
				BundleExpiryUpdateFailed();
			}
		}
		private void onUpdateBundleExpiryTimeSuccess (PlayFab.ClientModels.UpdateUserDataResult result)
		{
			if(BundleExpiryUpdated != null)
			{
				BundleExpiryUpdated();
			}
		}
    }
}
