/*
 * Shows the dailies panel. On first use it creates the view from a Resources prefab under
 * AppContext and registers the controller; later calls reuse that controller. Each call applies
 * the full-screen flag again and replaces the controller's completion handler before showing, so
 * the controller keeps the handler from the most recent call.
 */
using System;
using Dailies;
using DIFramework;
using UI.Dailies;

namespace UI.Commands
{
	public class ShowDailiesUICMD
	{
		private bool fullScreen;
		private Action onCompleteHandler;

		public ShowDailiesUICMD (bool fullScreen, Action onCompleteHandler)
		{
			this.fullScreen = fullScreen;
			this.onCompleteHandler = onCompleteHandler;
		}

		public void Execute ()
		{
			//Get reference to DailiesUIController if already registered
			DailiesUIController dailiesUIController = null;
			if (!AppContext.Container.HasRegisteredInstance<DailiesUIController> ())
			{
				//Create and wrap in Controler class for additional controller functionality
				DailiesUIView dailiesUIViewPrefab = UnityEngine.Resources.Load<DailiesUIView> ("UIViewPrefabs/DailiesUIView");
				DailiesUIView dailiesUIView = UnityEngine.Object.Instantiate (dailiesUIViewPrefab) as DailiesUIView;
				dailiesUIView.transform.SetParent (AppContext.Instance.transform, false);
				dailiesUIView.gameObject.SetActive (false);
				dailiesUIController = new DailiesUIController (dailiesUIView);
				//Make registered instance for future access
				AppContext.Container.RegisterInstance<DailiesUIController> (dailiesUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (dailiesUIController);
			} else {
				dailiesUIController = AppContext.Container.GetRegisteredInstance<DailiesUIController> ();
			}

			dailiesUIController.DailiesUIView.SetFullScreen (fullScreen);
			// Overwrites any handler set by an earlier call, such as the close-button activation
			// that ShowOfflineProgressUICMD passes in.
			dailiesUIController.OnCompleteHandler = onCompleteHandler;
			dailiesUIController.ShowView ();
		}
	}
}
