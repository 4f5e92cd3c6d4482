/*
 * Starts a game, buys the first quest and lets it run until the level rises. It then saves
 * explicitly and waits for the save to finish. After an engine reset, a second start must load the
 * same PlayFab ID, the saved gold and the saved level.
 */
using System.IO;
using Host;
using Player;
using SaveGame;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveGameTests : GameTest
	{
		[Fact]
		public void ASavedGameLoadsOnTheNextStartWithItsGoldAndLevel()
		{
			Host.Start();
			Host.Wait(20f);
			Host.Click("QuestNode0/QuestNodeUIButton");
			Host.Wait(2f);
			Host.Click("selectQuestButtonBase");
			// Forty-five seconds of play to pass level 1, which the check below needs.
			Host.Wait(45f);
			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			AppContext.Container.GetRegisteredInstance<SaveGameController>().SaveGame();
			Host.Wait(10f);
			// The saved copy is kept so the second start is compared with what was written, not
			// with the live model.
			SaveGameData saved = player.LastSaveGameData;
			Assert.True(saved.PlayerModelSaveData.Level > 1);

			Engine.Reset();
			GameHost secondStart = new GameHost(TextWriter.Null);
			secondStart.Start();
			secondStart.Wait(20f);

			PlayerModel loaded = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			Assert.Equal(player.playFabID, loaded.playFabID);
			Assert.Equal(saved.PlayerModelSaveData.GoldCurrencyAmount, loaded.LastSaveGameData.PlayerModelSaveData.GoldCurrencyAmount);
			Assert.Equal(saved.PlayerModelSaveData.Level, loaded.PlayerLevelModel.Level);
		}
	}
}
