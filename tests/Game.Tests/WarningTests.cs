/*
 * Checks that a change of title data version during play raises the warning, and that the
 * warning's button saves the game.
 */
using System.IO;
using PlayFab;
using Player;
using UI.Error;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WarningTests : GameTest
	{
		[Fact]
		public void ANewVersionDuringPlayShowsTheWarningWhoseButtonSaves()
		{
			Host.Start();
			Host.Wait(20f);
			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			int timestampBefore = player.LastSaveGameData.Timestamp;
			string titleFile = Title.FilePath(PlayFabSettings.TitleId);
			string titleText = File.ReadAllText(titleFile);
			try
			{
				// The version in the title file is bumped from 01 to 02 and restored in the
				// finally block, so the file is left as it was found even if the wait throws.
				File.WriteAllText(titleFile, titleText.Replace("\"TITLE_DATA_VERSION\": \"01\"", "\"TITLE_DATA_VERSION\": \"02\""));
				Host.Wait(300f);
			}
			finally
			{
				File.WriteAllText(titleFile, titleText);
			}

			WarningUIView warning = Object.FindObjectOfType<WarningUIView>();
			Assert.Contains("New version: 02", warning.warningMessage.text);
			Host.Click("saveGameButton");
			Host.Wait(5f);

			Assert.True(warning.saveGameDone.activeSelf);
			Assert.True(player.LastSaveGameData.Timestamp > timestampBefore);
		}
	}
}
