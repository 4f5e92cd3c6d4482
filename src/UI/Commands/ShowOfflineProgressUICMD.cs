/*
 * Shows the offline-progress screen. When the last save data is default, the completion handler
 * runs at once. Otherwise the command subscribes to PlayFabTimeService and requests the server
 * time. On success it builds an OfflineProgressUIController with that time and opens the dailies
 * panel, which gets the offline view's close-button activation as its completion handler. When
 * offline progress completes, the dailies view is hidden and the caller's handler runs.
 */
using System;
using OfflineProgress;
using Player;
using Inventory;
using Prestige;
using DIFramework;
using Net.Services.Title;
using Dailies;
using UI.Dailies;

namespace UI.Commands
{
	public class ShowOfflineProgressUICMD
	{
		private const string PREFAB_NAME = "OfflineProgressUIView";

		private Action onCompleteHandler;
		private PlayerModel playerModel;
		private PlayFabTimeService playFabTimeService;

		public ShowOfflineProgressUICMD (Action onCompleteHandler)
		{
			this.onCompleteHandler = onCompleteHandler;
			playFabTimeService = AppContext.Container.GetRegisteredInstance<PlayFabTimeService>();
			playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
		}

		public void Execute ()
		{
			//If default LastSaveGameData, skip calculations
			if (playerModel.LastSaveGameData.IsDefault)
			{
				onCompleteHandler.Invoke ();
				return;
			}

			//Receive..
			playFabTimeService.TimestampReceived += GetServerDateTimeResult;
			playFabTimeService.TimestampError += GetTimestampError;
			playFabTimeService.GetTimestamp();
		}

		private void GetTimestampError(string errorMessage)
		{
			playFabTimeService.TimestampReceived -= GetServerDateTimeResult;
			playFabTimeService.TimestampError -= GetTimestampError;
			UnityEngine.Debug.LogError("ShowOfflineProgressUICMD : GetTimestampError : Playfab Error : " + errorMessage);
		}

		public void GetServerDateTimeResult(DateTime serverDateTime)
		{
			playFabTimeService.TimestampReceived -= GetServerDateTimeResult;
			playFabTimeService.TimestampError -= GetTimestampError;

			OfflineProgressUIView offlineProgressUIViewPrefab = UnityEngine.Resources.Load<OfflineProgressUIView> ("UIViewPrefabs/OfflineProgressUIView");
			OfflineProgressUIView offlineProgressUIView = UnityEngine.Object.Instantiate (offlineProgressUIViewPrefab) as OfflineProgressUIView;
			OfflineProgressUIController offlineProgressUIController = new OfflineProgressUIController (offlineProgressUIView, serverDateTime, onOfflineProgressComplete);

			// The dailies panel opens as a non-full-screen view, and its completion enables the
			// offline view's close button.
			ShowDailiesUICMD showDailiesUICMD = new ShowDailiesUICMD (false, offlineProgressUIController.ActivateCloseButton);
			showDailiesUICMD.Execute ();
		}

		private void onOfflineProgressComplete()
		{
			AppContext.Container.GetRegisteredInstance<DailiesUIController> ().HideView (false);

			onCompleteHandler.Invoke ();
		}
	}
}
