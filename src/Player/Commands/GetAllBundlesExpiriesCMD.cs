/*
 * Fills PlayerModel.KeyToBundleTimeRemaining from the player service once, then reports
 * completion. If the dictionary already exists, Execute completes at once. Otherwise it subscribes
 * to the service's result events, requests the expiry times, and unsubscribes in whichever handler
 * fires.
 */
using DIFramework;
using System;
using System.Collections.Generic;

namespace Player.Commands
{
	public class GetAllBundlesExpiriesCMD
	{
		private Action onCompleteHandler;
		private PlayerModel playerModel;
		private Net.Services.Player.PlayerService playerService;
		private int newExpiryTimeStamp;
		private int indexIntoKeysToCheck;
		private bool isTimeLimited;
		private int timeLimit;
		private string titleID;

		public GetAllBundlesExpiriesCMD(Action onCompleteHandler)
		{
			this.onCompleteHandler = onCompleteHandler;
			this.playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			this.playerService = AppContext.Container.GetRegisteredInstance<Net.Services.Player.PlayerService>();
		}

		public void Execute()
		{
			// Null means "not yet loaded". A failed request leaves it null, so a later Execute
			// asks again.
			if(this.playerModel.KeyToBundleTimeRemaining == null)
			{
				this.playerService.BundleExpiryReceived += onBundleExpiryReceived;
				this.playerService.BundleExpiryGetFailed += onBundleExpiryFailed;
				this.playerService.GetBundleExpiryTime();
			}
			else
			{
				onCompleteHandler();
			}
		}

		private void onBundleExpiryFailed()
		{
			this.playerService.BundleExpiryReceived -= onBundleExpiryReceived;
			this.playerService.BundleExpiryGetFailed -= onBundleExpiryFailed;

			onCompleteHandler();
		}

		private void onBundleExpiryReceived(string responseData)
		{
			this.playerService.BundleExpiryReceived -= onBundleExpiryReceived;
			this.playerService.BundleExpiryGetFailed -= onBundleExpiryFailed;

			playerModel.KeyToBundleTimeRemaining = new Dictionary<string, int>();
			var epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			int timestampNow = (int)(System.DateTime.UtcNow - epoch).TotalSeconds;

			if(!string.IsNullOrEmpty(responseData))
			{
				// Expects "key:timestamp" pairs joined by commas. A pair without a colon, a
				// non-integer value or a repeated key throws.
				string[] keyPairValues = responseData.Split(new char[]{','});
				for(int i = 0; i < keyPairValues.Length; i++)
				{
					string[] keyPair = keyPairValues[i].Split(new char[]{':'});
					string key = keyPair[0];
					int val = Int32.Parse(keyPair[1]);

					// Zero is stored unchanged. Any other value is a Unix time in seconds,
					// converted to seconds remaining: a timestamp 3600 seconds ahead becomes 3600,
					// and one already passed becomes negative.
					if(val != 0)
					{
						// convert unix timestamp to time remaining
						val -= timestampNow;
					}

					playerModel.KeyToBundleTimeRemaining.Add(key, val);
				}
			}

			onCompleteHandler();
		}
	}
}
