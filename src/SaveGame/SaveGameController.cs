/*
 * Runs the save cycle. A ten-minute coroutine timer calls SaveGame, which stops the timer and
 * starts a short wait that groups close requests together. The game then asks the time service for
 * a server timestamp, builds SaveGameData from the world and player models, and passes it to the
 * save service. When the service raises OnGameSaved, the snapshot is stored on the player model
 * and the timer restarts. The constructor subscribes to the service and starts the first timer, so
 * autosaving begins as soon as the controller exists.
 */
using System;
using System.Collections;
using Net.Services.SaveGame;
using Net.Services.Title;
using Player;
using UnityEngine;
using World;

namespace SaveGame
{
	public class SaveGameController
	{
		private const int SECONDS_TO_DELAY_BETWEEN_SAVES = 600; //10 minutes.

		public event Action onSaveStarted;
		public event Action onSaveCompleted;

		private CoRoutine.CoRoutineRunner coRoutineRunner;
		private WorldController worldController;
		private PlayerModel playerModel;
		private SaveGameService saveGameService;
		private PlayFabTimeService playFabTimeService;
		private IEnumerator saveGameEnumerator;
		/// <summary>
		/// Counts SaveGame calls that the wait loop has not used up yet. Only the call that moves
		/// it from 0 to 1 starts WaitForAdditionalAndSave; each later call adds one more two-second
		/// wait. Example: calls at 0 s and 1 s give 2, then 1 at 2 s and 0 at 4 s, and the save
		/// starts.
		/// </summary>
		private int numWaits = 0;
		/// <summary>
		/// Holds the snapshot between building it and OnGameSaved, so onGameDataSaved stores the
		/// same data that was sent.
		/// </summary>
		private SaveGameData saveGameData;

		private const int ADDITIONAL_SAVE_TIME_DELAY = 2; 

		public SaveGameController ()
		{
			coRoutineRunner = DIFramework.AppContext.Container.GetRegisteredInstance<CoRoutine.CoRoutineRunner>();
			saveGameService = DIFramework.AppContext.Container.GetRegisteredInstance<SaveGameService>();
			worldController = DIFramework.AppContext.Container.GetRegisteredInstance<WorldController>();
			playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>();
			playFabTimeService = DIFramework.AppContext.Container.GetRegisteredInstance<PlayFabTimeService>();

			saveGameService.OnGameSaved += onGameDataSaved;
			StartAutoSaving();
		}

		public void StartAutoSaving()
		{
			saveGameEnumerator = SaveGameDelay(); 
			coRoutineRunner.StartCoroutine(saveGameEnumerator);
		}

		private IEnumerator SaveGameDelay()
		{
			yield return new WaitForSeconds(SECONDS_TO_DELAY_BETWEEN_SAVES);
			SaveGame();
		}

		public void SaveGame()
		{
			if (onSaveStarted != null)
			{
				onSaveStarted();
			}

			if (saveGameEnumerator != null)
			{
				coRoutineRunner.StopCoroutine(saveGameEnumerator); //stops auto save timer....
				saveGameEnumerator = null;
			}
				
			numWaits++;
			if (numWaits == 1)
			{
				coRoutineRunner.StartCoroutine(WaitForAdditionalAndSave());
			}
		}

		private IEnumerator WaitForAdditionalAndSave()
		{
			while (numWaits > 0)
			{
				yield return new WaitForSeconds(ADDITIONAL_SAVE_TIME_DELAY);
				numWaits--;
			}

			GetTimestampForSave();
		}

		private void GetTimestampForSave()
		{
			// Handlers are added for each request, and both result handlers remove both of them. A
			// single request therefore handles one reply, and a later request does not stack
			// handlers.
			playFabTimeService.TimestampReceived += GetServerDateTimeResult;
			playFabTimeService.TimestampError += GetTimestampError;

			playFabTimeService.GetTimestamp(); 
		}

		/// <summary>
		/// On error nothing is saved, and this controller does not restart the ten-minute timer,
		/// because it restarts only from onGameDataSaved.
		/// </summary>
		private void GetTimestampError(string errorMessage)
		{
			playFabTimeService.TimestampReceived -= GetServerDateTimeResult;
			playFabTimeService.TimestampError -= GetTimestampError;

			Debug.LogError("SaveGameController : GetTimestampError : Playfab Error : " + errorMessage);

		}

		public void GetServerDateTimeResult(DateTime serverDateTime)
		{
			playFabTimeService.TimestampReceived -= GetServerDateTimeResult;
			playFabTimeService.TimestampError -= GetTimestampError;

			saveGameData = SaveGameData.FromModels(worldController, playerModel, serverDateTime);

			Debug.Log("Saving Game -- WaitForAdditionalAndSave");

			saveGameService.SaveGame(saveGameData);
		}

		private void onGameDataSaved()
		{
			if (onSaveCompleted != null)
			{
				onSaveCompleted();
			}
			playerModel.LastSaveGameData = saveGameData;
			StartAutoSaving();
		}

		/// <summary>
		/// Cancels only the pending ten-minute timer. A wait loop that is already running still
		/// saves, and when that save finishes, onGameDataSaved starts the timer again.
		/// </summary>
		public void StopAutoSaving()
		{
			if (saveGameEnumerator != null)
			{
				coRoutineRunner.StopCoroutine(saveGameEnumerator);
				saveGameEnumerator = null;
			}
		}
	}
}
