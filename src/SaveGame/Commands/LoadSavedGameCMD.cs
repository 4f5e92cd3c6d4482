/*
 * Loads the saved game through SaveGameService, applies it to the running models, then signals
 * completion. Execute subscribes to OnSavedGameLoaded before requesting the load. The callback
 * unsubscribes, runs the apply, check, migrate and reward commands in a fixed order, records the
 * data on the player model, enforces a starting gold floor and invokes the completion handler.
 */
using System;
using DIFramework;
using Net.Services.SaveGame;
using Player;
using SaveGame.Commands;
using Tutorial;
using UnityEngine;
using World;
using World.Commands;

namespace SaveGame.Commands
{
	public class LoadSavedGameCMD
	{	private const double MIN_FIRST_TIME_GOLD = 2000;

		private event Action onCompleteHandler;
		
		private PlayerModel playerModel;
		private SaveGameService saveGameService;
			
		public LoadSavedGameCMD(Action onCompleteHandler)
		{
			// The handler is invoked unconditionally at the end of loading, so it must not be
			// null.
			this.onCompleteHandler = onCompleteHandler;
			
			playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>();
			saveGameService = DIFramework.AppContext.Container.GetRegisteredInstance<SaveGameService>();
		}

		public void Execute()
		{
			saveGameService.OnSavedGameLoaded += onSavedGameLoaded;
			saveGameService.LoadSavedGame();
		}
		
		private void onSavedGameLoaded(SaveGameData saveGameData)
		{
			// Unsubscribing first means one load request handles exactly one loaded result.
			saveGameService.OnSavedGameLoaded -= onSavedGameLoaded;

			try
			{
				new ApplyPlayerModelSaveDataCMD(saveGameData.PlayerModelSaveData).Execute();
				new ApplyPrestigeSaveDataCMD(saveGameData.PrestigeSaveData).Execute();
				new ApplyGuildhallSaveDataCMD(saveGameData.ZoneGuildhallsSaveData).Execute();
				// Quest data is applied after prestige data; ApplyQuestSaveDataCMD reads each
				// zone's PrestigeDifficultyType.
				new ApplyQuestSaveDataCMD(saveGameData.ZoneQuestsSaveData).Execute();
				new CheckPlayersStarPointsCMD().Execute();
				new MigrateSaveGameCMD(saveGameData).Execute();
				new ApologyRewardCMD(saveGameData).Execute();
			}
			catch (Exception e)
			{
				// Any exception skips the remaining steps and copies the data to backup, but
				// loading still completes below.
				Debug.LogWarning("Unable to apply existing SaveGameData.\nError: " + e.Message + "\n" + e.StackTrace);
				saveGameService.SaveGameToBackup(saveGameData);
			}
			
			playerModel.LastSaveGameData = saveGameData;

			enforceFirstTimeUserMinGold();

			// Execute the onComplete handler
			onCompleteHandler();
		}

		private void enforceFirstTimeUserMinGold()
		{
			// Until the TRAVEL_TO_ISLAND_13 tutorial step is done, gold below MIN_FIRST_TIME_GOLD
			// is raised to 2000; larger amounts are left as they are.
			if(!playerModel.TutorialProgressData.IsStepComplete(TutorialStep.TRAVEL_TO_ISLAND_13)
				&& playerModel.InventoryModel.GoldCurrencyAmount < MIN_FIRST_TIME_GOLD)
			{
				playerModel.InventoryModel.GoldCurrencyAmount = MIN_FIRST_TIME_GOLD;
			}
		}
	}
}
