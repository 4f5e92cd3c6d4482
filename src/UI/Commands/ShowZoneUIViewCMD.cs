/*
 * Shows the zone UI for a given zone controller, creating and registering ZoneUIController from
 * its prefab on first use and reusing it afterwards.
 */
using System;
using DIFramework;
using UI.Zone;
using World.Zones;

namespace UI.Commands
{
	public class ShowZoneUIViewCMD
	{
		private ZoneController zoneController;

		public ShowZoneUIViewCMD (ZoneController zoneController)
		{
			this.zoneController = zoneController;
		}

		public void Execute()
		{
			ZoneUIController zoneUIController = null;

			if (!AppContext.Container.HasRegisteredInstance<ZoneUIController> ())
			{
				//Create and wrap in Controler class for additional controller functionality
				ZoneUIView zoneUIViewPrefab = UnityEngine.Resources.Load<ZoneUIView> ("UIViewPrefabs/ZoneUIView");
				ZoneUIView zoneUIView = UnityEngine.Object.Instantiate (zoneUIViewPrefab) as ZoneUIView;
				zoneUIView.transform.SetParent (AppContext.Instance.transform, false);
				zoneUIController = new ZoneUIController (zoneUIView);

				// Register instances with controllers
				AppContext.Container.RegisterInstance<ZoneUIController> (zoneUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (zoneUIController);
			} else {
				zoneUIController = AppContext.Container.GetRegisteredInstance<ZoneUIController> ();
			}

			// The view is rebuilt for the passed zone on every call before it is shown, so a
			// reused controller reflects the zone given most recently.
			zoneUIController.BuildViewForZone (zoneController);
			zoneUIController.ShowView ();
		}
	}
}
