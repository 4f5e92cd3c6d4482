using System;
using DIFramework;
using UI.Hud;
using BuyMultiple;

namespace UI.Commands
{
	/// <summary>
	/// Shows the full HUD, creating it on first use.
	/// </summary>
	public class ShowHudUICMD
	{
		public ShowHudUICMD ()
		{
		}

		public void Execute ()
		{
			//Get reference to HudUIController if already registered
			HudUIController hudUIController = null;
			if (!AppContext.Container.HasRegisteredInstance<HudUIController> ())
			{
				//Create and wrap in Controler class for additional controller functionality
				HudUIView hudUIViewPrefab = UnityEngine.Resources.Load<HudUIView> ("UIViewPrefabs/HudUIView");
				HudUIView hudUIView = UnityEngine.Object.Instantiate (hudUIViewPrefab) as HudUIView;
				// The HUD is not deactivated after creation, unlike the other popups, since it is
				// shown straight away.
				hudUIView.transform.SetParent (AppContext.Instance.transform, false);
				// A BuyMultipleController must already be registered before the HUD is first
				// built.
				hudUIController = new HudUIController (hudUIView, AppContext.Container.GetRegisteredInstance<BuyMultipleController>());
				//Make registered instance for future access
				AppContext.Container.RegisterInstance<HudUIController> (hudUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (hudUIController);
			} else {
				hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController> ();
			}

			hudUIController.ShowView ();
			// Full mode is set after ShowView, which undoes the purchase or map HUD modes set by
			// the other commands.
			hudUIController.SetFullHudUI ();
		}
	}
}
