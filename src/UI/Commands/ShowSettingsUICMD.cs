/*
 * Shows the settings panel. The first time, it builds the view from the SettingsUIView prefab
 * under AppContext and registers the controller with the container and RootUIController; after
 * that it reuses that controller.
 */
using System;
using UI.Settings;
using DIFramework;

namespace UI.Commands
{
	public class ShowSettingsUICMD
	{
		public ShowSettingsUICMD ()
		{
		}

		public void Execute ()
		{
			SettingsUIController settingsUIController = null;
			if (!AppContext.Container.HasRegisteredInstance<SettingsUIController> ())
			{
				SettingsUIView hudUIViewPrefab = UnityEngine.Resources.Load<SettingsUIView> ("UIViewPrefabs/SettingsUIView");
				SettingsUIView settingsUIView = UnityEngine.Object.Instantiate (hudUIViewPrefab) as SettingsUIView;
				settingsUIView.transform.SetParent (AppContext.Instance.transform, false);
				// Unlike the dailies and guildian views, this view is not set inactive after it is
				// created.
				settingsUIController = new SettingsUIController (settingsUIView);

				// Register instances with controllers
				AppContext.Container.RegisterInstance<SettingsUIController> (settingsUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (settingsUIController);
			} else {
				settingsUIController = AppContext.Container.GetRegisteredInstance<SettingsUIController> ();
			}

			settingsUIController.ShowView ();
		}
	}
}
