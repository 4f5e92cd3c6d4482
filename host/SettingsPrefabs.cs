// How the settings prefab holds its texts, as Unity's prefab file would: each label's token, which
// the view fills with its value; its close button is a back button target.
using System.Reflection;
using BackButtonManager;
using Localization;
using UI.Settings;
using UnityEngine;

namespace Host
{
	public static class SettingsPrefabs
	{
		public static void Declare()
		{
			Engine.Shapes[typeof(SettingsUIView)] = c =>
			{
				var settings = (SettingsUIView)c;
				Text(settings, "musicButtonText").Token = "settingsuiview.music";
				Text(settings, "soundEffectButtonText").Token = "settingsuiview.soundeffects";
				Text(settings, "playfabID").Token = "settingsuiview.playfabid";
				Text(settings, "lastSaveTimestamp").Token = "settingsuiview.lastsave";
				Text(settings, "versionText").Token = "settingsuiview.version";
				settings.CloseViewButton.gameObject.AddComponent<InputKeyBackButton>();
			};
		}

		private static TMProLocalizedText Text(SettingsUIView settings, string field)
		{
			return (TMProLocalizedText)typeof(SettingsUIView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings);
		}
	}
}
