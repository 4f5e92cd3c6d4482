/*
 * Shows a warning message, optionally with a save button. A new WarningUIView is created under
 * AppContext and the message displayed only when the container holds no WarningUIController; the
 * controller created here is not registered.
 */
using System;
using DIFramework;
using UI.Error;
using UnityEngine;

namespace UI.Commands
{
	public class ShowWarningUIViewCMD
	{
		private string message;
		private bool showSaveButton;

		public ShowWarningUIViewCMD (string message, bool showSaveButton)
		{
			this.message = message;
			this.showSaveButton = showSaveButton;
		}

		public void Execute()
		{
			WarningUIController warningUIController = null;

			if(!AppContext.Container.HasRegisteredInstance<WarningUIController>())
			{
				// Create and wrap in Controler class for additional controller functionality
				WarningUIView warningUIViewPrefab = Resources.Load<WarningUIView> ("UIViewPrefabs/WarningUIView");
				WarningUIView warningUIView = GameObject.Instantiate (warningUIViewPrefab) as WarningUIView;
				warningUIView.transform.SetParent (AppContext.Instance.transform, false);
				warningUIController = new WarningUIController (warningUIView);
				warningUIController.DisplayWarningMessage (message, showSaveButton);
			}
		}
	}
}
