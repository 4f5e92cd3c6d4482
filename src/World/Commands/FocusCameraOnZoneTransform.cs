using System;
using DIFramework;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine;

namespace World.Commands
{
	/// <summary>
	/// Tweens the camera so a world point lands at a normalized screen position, blocking input
	/// until it arrives.
	/// </summary>
	public class FocusCameraOnZoneTransform
	{
		private Camera camera;
		private Vector3 zoneTargetPosition;
		private Vector2 screenSpaceOffsetNormalized;
		private float cameraHeight;
		private float durationSec;
		private Action onCompleteHandler;

		private Tweener camMovementTween;
		private EventSystem currentEventSystem;

		public FocusCameraOnZoneTransform(Camera camera, Vector3 zoneTargetPosition, Vector2 screenSpaceOffsetNormalized, float cameraHeight, float durationSec, Action onCompleteHandler)
		{
			this.camera = camera;
			this.zoneTargetPosition = zoneTargetPosition;
			this.screenSpaceOffsetNormalized = screenSpaceOffsetNormalized;
			this.cameraHeight = cameraHeight;
			this.durationSec = durationSec;
			this.onCompleteHandler = onCompleteHandler;
		}

		public void Execute()
		{
			//Middle of the screen should be over this position
			//We will use this as a reference for the initial location we need the camera in
			Vector3 targetPosition = zoneTargetPosition;
			//Remember the camera setup.  We need to know where the camera was currently
			//So we can send it back after all of our math
			Vector3 originalCamPos = camera.transform.position;

			//Go to start position
			Vector3 startingPosition = originalCamPos;

			//This is the height used in all of gameplay
			startingPosition.y = cameraHeight;

			//Assign the height now
			camera.transform.position = startingPosition;

			//We are going to use these for locating where the target zone will be relative
			//to the middle of the screen
			Vector3 middleScreenGroundPoint = camera.transform.position;
			// The point straight below the camera; its offset from the point the view ray hits is
			// the camera tilt, expressed on the ground.
			middleScreenGroundPoint.y = 0.0f;

			//Find where the plane of the map plane is hit by the cameras center of vision
			//To setup for a raycast into the world

			RaycastHit hit = new RaycastHit();
			Plane plane = new Plane(Vector3.up, 0.0f);

			//Raycast in the direction the camera is looking from its current position
			Ray ray = new Ray(camera.transform.position, camera.transform.forward);
			float rayDistance = 0.0f;


			if (plane.Raycast(ray, out rayDistance))
			{
				//Place new position here
				hit.point = ray.GetPoint(rayDistance);
			}
			else
			{
				// A camera that cannot see the y = 0 ground plane cannot be placed.
				throw new Exception("Cam not facing map!?");
			}

			//The difference between where the screen is pointing and
			//The zone is what we want to use as an offset for our
			//Camera to get the zone centered on that position
			Vector3 camToMiddleDiff = hit.point - middleScreenGroundPoint;

			targetPosition.y = camera.transform.position.y;

			// Shifting by that offset centres the view ray on the target.
			targetPosition -= camToMiddleDiff;
			camera.transform.position = targetPosition;

			//NOW we find the screen space position where target position is in the center offset by some amount
			Vector3 offScreenSpaceZonePosition = camera.WorldToScreenPoint(zoneTargetPosition);

			// An offset of (0.5, 0.5) keeps the target at screen centre; the z value keeps the
			// same depth for the unprojection.
			Vector3 offSetSpaceTarget = new Vector3(Screen.width * screenSpaceOffsetNormalized.x, Screen.height * screenSpaceOffsetNormalized.y, offScreenSpaceZonePosition.z);
			Vector3 nodeToCamWorldPosition = camera.ScreenToWorldPoint(offSetSpaceTarget);

			Vector3 localDiff = zoneTargetPosition - nodeToCamWorldPosition;

			Vector3 goalCamPos = camera.transform.position + localDiff;
			currentEventSystem = EventSystem.current;
			// Input stays off until the tween finishes; if the tween is killed early it is never
			// turned back on.
			currentEventSystem.enabled = false;
			camera.transform.position = originalCamPos;

			camMovementTween = camera.transform.DOMove(goalCamPos, durationSec);
			camMovementTween.SetEase(Ease.InOutCubic);

			//when cam has movement done
			camMovementTween.OnComplete(oncamMovementComplete);
		}

		private void oncamMovementComplete()
		{
			currentEventSystem.enabled = true;

			onCompleteHandler.Invoke();
		}
	}
}
