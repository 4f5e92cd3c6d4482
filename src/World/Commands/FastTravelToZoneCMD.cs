/*
 * Moves the player to another zone behind a full-screen transition. Execute hides the zone UI and
 * lifts the camera while the transition fades in. On fade-in it unloads the current zone view,
 * clears the music stack and loads the target zone. A coroutine then fades the transition out and
 * drops the new zone's camera into place.
 */
using DIFramework;
using CoRoutine;
using TouchToMoveCam;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UI.Commands;
using UI.Zone;
using UI.SceneTransition.Commands;
using Sounds;

namespace World.Commands
{
	public class FastTravelToZoneCMD
	{
		private const int MAX_NUM_FAILURES = 10;
        private const float FADE_IN_TIME_SEC = 0.4f;
        private const float FADE_OUT_TIME_SEC = 0.7f;
        private const float FADE_OUT_DELAY_SEC = 0.5f;
        private const float CAM_FADE_DISTANCE = 100;
		
		private string targetZoneID;
		private ZoneUIController zoneUIController;

        private WorldModel worldModel;
		private CoRoutineRunner coRoutineRunner;

		public FastTravelToZoneCMD(string targetZoneID, ZoneUIController zoneUIController)
		{
			this.targetZoneID = targetZoneID;
			this.zoneUIController = zoneUIController;
            worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
			coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
		}

		public void Execute()
		{
			//Quick hide: We don't need to add a hide animation since this will all be covered by the screen flash...
			zoneUIController.HideView(false);

			//Cam
			Camera cam = Object.FindObjectOfType<TouchToMoveCamera>().Camera;
            // The upward move lasts as long as the fade-in, so the camera stops just as the screen
            // is covered.
            cam.transform.DOMoveY(cam.transform.position.y + CAM_FADE_DISTANCE, FADE_IN_TIME_SEC);

			new ShowSceneTransitionUICMD(FADE_IN_TIME_SEC, onTransitionFadeInComplete).Execute();
		}

		private void onTransitionFadeInComplete()
		{
			new UnloadZoneViewCMD().Execute();

            SoundController.ClearMusicStack();

            World.Zones.ZoneModel targetZoneModel = worldModel.GetZoneModelByID(targetZoneID);

			new LoadZoneViewCMD(targetZoneModel).Execute();

			coRoutineRunner.StartCoroutine(fadeOutTransitionAfterDelay());
		}

		private IEnumerator fadeOutTransitionAfterDelay()
		{
			int failures = 0;
			yield return new WaitForSeconds(FADE_OUT_DELAY_SEC);
			// The fade-out starts before the camera is found, so the search below runs while the
			// screen clears.
			new HideSceneTransitionUICMD(FADE_OUT_TIME_SEC).Execute();
			TouchToMoveCamera touchToMoveCam = Object.FindObjectOfType<TouchToMoveCamera>();
			// Polls every half second. After 10 failed tries, about 5 seconds, the coroutine stops
			// and the camera drop is skipped.
			while (touchToMoveCam == null)
			{
				Debug.LogWarning("Touch Camera does not exist. Waiting for zone to Load.");
				yield return new WaitForSeconds(.5f);
				touchToMoveCam = Object.FindObjectOfType<TouchToMoveCamera>();
				failures++;
				if(failures == MAX_NUM_FAILURES)
				{
					yield break;
				}
			}

			Vector3 camDestination = touchToMoveCam.Camera.transform.position;
			camDestination.y = touchToMoveCam.MaxCamHeight;
            // The camera starts 100 units above its maximum height and eases down over 0.84
            // seconds (0.7 × 1.2), mirroring the lift done before the fade-in.
            touchToMoveCam.Camera.transform.position = camDestination + new Vector3(0, CAM_FADE_DISTANCE, 0);
            touchToMoveCam.Camera.transform.DOMoveY(camDestination.y, FADE_OUT_TIME_SEC * 1.2f).SetEase(Ease.InOutQuint);
		}
	}
}
