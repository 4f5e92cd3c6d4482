/*
 * Opens the settings from the HUD, then checks that the back key command removes the settings
 * view.
 */
using UI.Settings;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BackButtonTests : GameTest
	{
		[Fact]
		public void TheBackKeyClosesTheSettings()
		{
			Host.Start();
			Host.Wait(20f);
			Host.Click("SettingsButton");
			Assert.NotNull(Object.FindObjectOfType<SettingsUIView>());

			Host.Execute("key Back");

			Assert.Null(Object.FindObjectOfType<SettingsUIView>());
		}
	}
}
