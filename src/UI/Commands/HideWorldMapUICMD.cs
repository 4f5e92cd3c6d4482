/*
 * Closes the world map and returns to zone play, swapping the WorldMap sound group for the Zone
 * group. If a zone is still visible, it re-enables the zone canvas raycasters that
 * ShowWorldMapUICMD stored on WorldMapUIController. It then resumes that zone when it matches the
 * selected one, or unloads it and loads the selected zone through LoadZoneViewCMD.
 */
using System;
using UI.WorldMap;
using World;
using World.Commands;
using World.Zones;
using World.Zones.Cities;
using Sounds;
using DIFramework;

namespace UI.Commands
{
	public class HideWorldMapUICMD
	{
		private ZoneModel selectedZoneModel;

		public HideWorldMapUICMD (ZoneModel selectedZoneModel)
		{
			this.selectedZoneModel = selectedZoneModel;
		}

		public void Execute ()
		{
			WorldMapUIController worldMapUIController = AppContext.Container.GetRegisteredInstance<WorldMapUIController>();
			worldMapUIController.HideView(false);

			SoundController.DeactivateSoundGroup (SoundGroup.WorldMap);
			SoundController.ActivateSoundGroup (SoundGroup.Zone);
			//Get the current zone controller
			ZoneController currentZoneController = AppContext.Container.GetRegisteredInstance<WorldController> ().VisibleZoneController;
			if(currentZoneController != null)
			{
				//Re-enable canvas raycasters for zone UI

				for (int i = 0; i < worldMapUIController.DisabledZoneCanvasRaycasters.Length; i++)
				{
					worldMapUIController.DisabledZoneCanvasRaycasters [i].enabled = true;
				}
				// Cleared once the raycasters are back on, so the next map opening stores a fresh
				// array.
				worldMapUIController.DisabledZoneCanvasRaycasters = null;

				//Path if current and selected zones are the same
				if(currentZoneController.ID != selectedZoneModel.ID)
				{
					new UnloadZoneViewCMD ().Execute ();
				}else{
					// Same zone: its rendering was switched off when the map opened, so it is
					// turned back on here, and the return skips the reload below.
					new ShowHudUICMD ().Execute ();
					SoundController.PlayZoneMusic (currentZoneController.ZoneModel.PrestigeDifficultyType);
					currentZoneController.SetZoneRenderingActive (true);
					return;
				}
			}
			new LoadZoneViewCMD (selectedZoneModel).Execute ();
		}
	}
}
