/*
 * Opens the world map over the current zone. It creates or reuses the registered
 * WorldMapUIController from the WorldMapUIView2 prefab. It turns off the visible zone's rendering
 * and every canvas raycaster under it, and stores those raycasters on the map controller for
 * HideWorldMapUICMD to re-enable. It then binds the WorldModel, shows the map, stops music, swaps
 * the Zone sound group for WorldMap and sets the HUD to map mode.
 */
using System;
using DIFramework;
using UI.WorldMap;
using World.Zones;
using Sounds;
using UI.Hud;

namespace UI.Commands
{
	public class ShowWorldMapUICMD
	{
		private HudUIController hudUIController;
		public ShowWorldMapUICMD ()
		{
			// Resolved when the command is constructed, not in Execute.
			hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
		}

		public void Execute ()
		{
			WorldMapUIController worldMapUIController = null;
			if (!AppContext.Container.HasRegisteredInstance<WorldMapUIController> ())
			{
				// Create and wrap in Controler class for additional controller functionality
				WorldMapUIView worldMapUIViewPrefab = UnityEngine.Resources.Load<WorldMapUIView> ("UIViewPrefabs/WorldMapUIView2");
				WorldMapUIView worldMapUIView = UnityEngine.Object.Instantiate (worldMapUIViewPrefab) as WorldMapUIView;
				worldMapUIView.transform.SetParent (AppContext.Instance.transform, false);
				worldMapUIController = new WorldMapUIController (worldMapUIView);
				// Register instances with controllers
				AppContext.Container.RegisterInstance<WorldMapUIController> (worldMapUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (worldMapUIController);
			} else {
				worldMapUIController = AppContext.Container.GetRegisteredInstance<WorldMapUIController> ();
			}

			//Disable canvas raycasters for zone UI
			World.WorldController worldController = AppContext.Container.GetRegisteredInstance<World.WorldController>();
			// With no visible zone, nothing is disabled and DisabledZoneCanvasRaycasters keeps its
			// earlier value.
			if(worldController.VisibleZoneController != null)
			{
				worldController.VisibleZoneController.SetZoneRenderingActive (false);

				UnityEngine.UI.GraphicRaycaster[] raycasters = worldController.VisibleZoneController.zoneView.GetComponentsInChildren<UnityEngine.UI.GraphicRaycaster> ();
				for (int i = 0; i < raycasters.Length; i++)
				{
					raycasters [i].enabled = false;
				}
				worldMapUIController.DisabledZoneCanvasRaycasters = raycasters;
			}
			worldMapUIController.SetWorldModel (AppContext.Container.GetRegisteredInstance<World.WorldModel> ());
			worldMapUIController.ShowView ();

			SoundController.StopMusic ();
			SoundController.DeactivateSoundGroup (SoundGroup.Zone);
			SoundController.ActivateSoundGroup (SoundGroup.WorldMap);

			hudUIController.SetMapHudUI ();
		}
	}
}
