/*
 * Opens a city's interior UI from the zone view. Execute switches the HUD to purchase mode,
 * creates or reuses the registered CityUIController and records the zone camera's position. It
 * disables every zone canvas raycaster, hands them to the city controller, and then tweens the
 * zone camera toward the centre of the city's meshes. When the focus finishes, onFocusCompleted
 * shows the city view, slides the city camera into place and switches the audio to the city. A
 * coroutine then turns the zone camera off half a second later.
 */
using System;
using UI.City;
using DIFramework;
using World.Zones.Cities;
using TouchToMoveCam;
using UnityEngine;
using DG.Tweening;
using CoRoutine;
using Sounds;
using World;
using World.Commands;
using System.Collections;
using UI.Hud;

namespace UI.Commands
{
	public class ShowCityUICMD
	{
		private const float ZONE_CAMERA_HEIGHT = 65f;
		/// <summary>
		/// Passed to FocusCameraOnZoneTransform as the normalised screen-space offset; 0.5,0.5 is
		/// the screen centre, whereas ShowQuestUICMD uses 0.68 on x.
		/// </summary>
		private static readonly Vector2 SCREEN_SPACE_OFFSET_NORMALIZED = new Vector2(0.5f,0.5f);
		private const float FOCUS_TWEEN_TIME_SEC = 0.3f;
		private const float SHOW_TWEEN_TIME_SEC = 1f;
		private const float SHOW_TWEEN_DELAY = 0.1f;

		/// <summary>
		/// The city camera starts 4 units along local x and slides to x 0 at the same height, so
		/// only x changes during the show tween.
		/// </summary>
		private readonly Vector3 SHOW_TWEEN_START_LOCAL_POS = new Vector3 (4.0f, 1.78f, 0f);
		private readonly Vector3 SHOW_TWEEN_END_LOCAL_POS = new Vector3 (0.0f, 1.78f, 0f);

		private CityController cityController;
		private CityUIController cityUIController;
		private Camera zoneCamera;
		private Tween showTween;
		private WorldController worldController;
		private CoRoutineRunner coRoutineRunner;
		private HudUIController hudUIController;

		public ShowCityUICMD (CityController cityController)
		{
			this.cityController = cityController;
			worldController = AppContext.Container.GetRegisteredInstance<WorldController> ();
			coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner> ();
			hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController> ();
		}

		public void Execute ()
		{
			hudUIController.SetPurchaseHudUI ();
			//Get reference to CityUIController if already registered
			if (!AppContext.Container.HasRegisteredInstance<CityUIController> ())
			{
				//Create and wrap in Controler class for additional controller functionality
				CityUIView cityUIViewPrefab = Resources.Load<CityUIView> ("UIViewPrefabs/CityUIView");
				CityUIView cityUIView = GameObject.Instantiate (cityUIViewPrefab) as CityUIView;
				cityUIView.transform.SetParent (AppContext.Instance.transform, false);
				cityUIView.gameObject.SetActive (false);
				cityUIController = new CityUIController (cityUIView);
				//Make registered instance for future access
				AppContext.Container.RegisterInstance<CityUIController> (cityUIController);
				AppContext.Container.GetRegisteredInstance<RootUIController> ().RegisterUIController (cityUIController);
			} else {
				cityUIController = AppContext.Container.GetRegisteredInstance<CityUIController> ();
			}

			zoneCamera = GameObject.FindObjectOfType<TouchToMoveCamera> ().Camera;
			// Saved before the focus tween moves the camera, so the city controller holds the
			// position from before the focus.
			cityUIController.OriginalCameraPosition = zoneCamera.transform.position;

			// Every GraphicRaycaster under the visible zone view is switched off, and the same
			// array is handed to the city controller.
			UnityEngine.UI.GraphicRaycaster[] raycasters = worldController.VisibleZoneController.zoneView.GetComponentsInChildren<UnityEngine.UI.GraphicRaycaster> ();
			for (int i = 0; i < raycasters.Length; i++)
			{
				raycasters [i].enabled = false;
			}
			cityUIController.DisabledZoneCanvasRaycasters = raycasters;

			cityUIController.CurrentZoneCamera = zoneCamera;



			// A default Bounds has zero size, so centring it on the city view's root turns it into
			// a point at the root; mesh positions found below then grow it.
			Bounds cityBounds = new Bounds ();
			cityBounds.center = cityController.CityZoneView.transform.position;
			buildBoundsFromChildren (cityController.CityZoneView.transform, ref cityBounds);

			new FocusCameraOnZoneTransform(zoneCamera, cityBounds.center, SCREEN_SPACE_OFFSET_NORMALIZED, 
				ZONE_CAMERA_HEIGHT, FOCUS_TWEEN_TIME_SEC, onFocusCompleted).Execute();
		}

		/// <summary>
		/// Walks the transform tree depth-first and grows bounds to take in the pivot position of
		/// each object that has a MeshRenderer. It uses positions, not renderer extents. Example: a
		/// root at (0,0,0) with mesh children at (2,0,0) and (-4,0,1) gives a centre of (-1,0,0.5).
		/// </summary>
		private void buildBoundsFromChildren(Transform transform, ref Bounds bounds)
		{
			//Encapsulate child bound into parent bounds
			if(transform.GetComponent<MeshRenderer>() != null)
			{
				bounds.Encapsulate (transform.position);
			}
			//Process each child of the current transform recursively
			for (int i = 0; i < transform.childCount; i++)
			{
				buildBoundsFromChildren (transform.GetChild (i), ref bounds);
			}
		}

		/// <summary>
		/// Passed to FocusCameraOnZoneTransform as its completion callback, so the city controller
		/// is set and shown only from here.
		/// </summary>
		private void onFocusCompleted ()
		{
			cityUIController.SetCityController (cityController);
			cityUIController.ShowView ();
			Camera cityZoomCam = cityUIController.CityUIView.CityUICamera;
			cityZoomCam.transform.localPosition = SHOW_TWEEN_START_LOCAL_POS;
			showTween = cityZoomCam.transform.DOLocalMove (SHOW_TWEEN_END_LOCAL_POS, SHOW_TWEEN_TIME_SEC);
			showTween.SetDelay (SHOW_TWEEN_DELAY);
			showTween.SetEase (Ease.OutCubic);

			SoundController.PlayCityMusic ();
			SoundController.ActivateSoundGroup (SoundGroup.City);
			SoundController.PlaySoundClip ("Door Wood");

			// The zone camera keeps rendering for 0.5 s while the city camera tween, with its 0.1
			// s delay and 1 s length, is under way.
			coRoutineRunner.StartCoroutine (disableZoneRenderingAfterDelay ());
		}

		private IEnumerator disableZoneRenderingAfterDelay()
		{
			yield return new WaitForSeconds (0.5f);
			// The reference is checked again after the wait because it is read from the shared
			// controller, not captured.
			if (cityUIController.CurrentZoneCamera != null)
			{
				cityUIController.CurrentZoneCamera.enabled = false;
			}
		}

	}
}
