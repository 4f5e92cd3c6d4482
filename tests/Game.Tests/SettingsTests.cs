/*
 * Mutes the music and turns vsync off from the settings, checking the sound controller,
 * MasterAudio and quality settings. A second start after an engine reset must restore both from
 * the saved settings.
 */
using System.IO;
using DarkTonic.MasterAudio;
using Host;
using Sounds;
using UI.Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests : GameTest
	{
		[Fact]
		public void TheSettingsMuteTheMusicAndTurnVsyncOffUntilTheNextStart()
		{
			Host.Start();
			Host.Wait(20f);
			Host.Click("SettingsButton");
			Host.Click("MusicButton");
			Host.Toggle("VsyncToggle");

			Assert.True(SoundController.MusicMuted);
			Assert.Equal(0f, MasterAudio.PlaylistVolume);
			Assert.Equal(0, QualitySettings.vSyncCount);

			// A new process starts with the sound unmuted until the saved settings are read.
			SoundController.MusicMuted = false;
			// The engine reset leaves the static SoundController flag as the first start set it,
			// so it is cleared by hand above.
			Engine.Reset();
			GameHost secondStart = new GameHost(TextWriter.Null);
			secondStart.Start();
			secondStart.Wait(20f);
			secondStart.Click("SettingsButton");

			Assert.True(SoundController.MusicMuted);
			Assert.Equal(0f, MasterAudio.PlaylistVolume);
			// Vsync is checked through the toggle the settings view shows.
			Assert.False(Object.FindObjectOfType<SettingsUIView>().VsyncToggle.isOn);
		}
	}
}
