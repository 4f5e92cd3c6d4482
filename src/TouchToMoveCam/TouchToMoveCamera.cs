/*
 * Pans a camera across world X/Z from pointer drags on a UI element, and zooms it along Y with the
 * mouse wheel or a two-finger pinch. Drag deltas are scaled to a reference resolution and to the
 * current height, so a drag covers the same share of the view on any screen and at any zoom. The
 * last delta is kept so that a quick release lets Update continue the glide at decaying speed.
 * Pointer enter and exit gate zooming, and a pinch in progress suppresses dragging. The position
 * is clamped to CameraMinPos/CameraMaxPos on X/Z and to MinCamHeight/MaxCamHeight on Y.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using UnityEngine.UI;

namespace TouchToMoveCam
{
	/// <summary>
	/// Essentialy a parallax layer with custom panning algo to fit with iOS' drag/glide paradigm
	/// </summary>
	public class TouchToMoveCamera : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
	{
		private const float MIN_DECELERATION = 0.1f;
		private const int TOUCH_SORT_ORDER = -1;
		private const float TRANSLATION_SPEED = 0.12f;
		private const float PLATFORM_SCROLL_RATIO = 0.2f;

		[SerializeField]
		private Vector2 ReferenceResolution = new Vector2(
			1920f, 1080f);
		[SerializeField]
		private float ReferenceCamHeight = 107f;
		[SerializeField]
		private float MouseScrollStep = 1f;
		/// <summary>
		/// The fraction of glide speed kept each frame. At 0.92 a delta of 10 falls below
		/// MIN_DECELERATION after about 55 frames.
		/// </summary>
		[SerializeField, Range(0.99f,0.01f)]
		private float DecelerationRate = 0.92f;

		[SerializeField]
		private Vector2 CameraMinPos = new Vector2(-250f, -350f);
		[SerializeField]
		private Vector2 CameraMaxPos = new Vector2(250f, 150f);
		public float MaxCamHeight = 220f;
		public float MinCamHeight = 50f;
		public Camera Camera;
		private Transform cameraTransform;
		private float decelerationTimeoutSec = 0.1f; // sentivity setting for deceleration: 0.0 == very sensitive, 1.0 = not sensitive : useful if users hold finger still before releasing
		private float referenceCamHeightRecip;
		private Vector2 lastDelta;
		private float lastDeltaTimeSec;
		private bool touchSupported;
		private bool pointerEntered;
		private bool isDecelerating;
		private bool pinching;

		private void Awake()
		{
			touchSupported = TouchSupport.IsMobileTouchSupported();
			cameraTransform = Camera.transform;
			referenceCamHeightRecip = 1f / ReferenceCamHeight;

			// A negative sorting order draws this canvas behind canvases with the default order of
			// 0.
			GetComponentInParent<Canvas> ().sortingOrder = TOUCH_SORT_ORDER;
		}

		private void clampMovement(ref float x, ref float z)
		{
			if (x < CameraMinPos.x)
			{
				x = CameraMinPos.x;
			}
			else if (x > CameraMaxPos.x)
			{
				x = CameraMaxPos.x;
			}

			if (z < CameraMinPos.y)
			{
				z = CameraMinPos.y;
			}
			else if (z > CameraMaxPos.y)
			{
				z = CameraMaxPos.y;
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (pinching)
			{
				return;
			}
			// Height relative to ReferenceCamHeight. At y=214 with the default 107 this is 2, so
			// each pixel pans twice as far as at the reference height.
			var lowerHeight = cameraTransform.position.y * referenceCamHeightRecip;

			// Converts screen pixels to reference pixels. On a 960-wide screen the x scale is
			// 1920/960 = 2.
			var pixelScale = new Vector2(
				ReferenceResolution.x / Screen.width, 
				ReferenceResolution.y / Screen.height);

			lastDelta.Set(eventData.delta.x * pixelScale.x, eventData.delta.y * pixelScale.y);
			// Negated so the camera moves against the finger and the scene follows it. Screen Y
			// maps to world Z.
			lastDelta *= -(lowerHeight * TRANSLATION_SPEED);
			// OnPointerUp reads this timestamp to decide whether a glide starts.
			lastDeltaTimeSec = Time.time;

			var camPos = cameraTransform.position;
			var x = camPos.x + lastDelta.x;
			var z = camPos.z + lastDelta.y;

			clampMovement(ref x, ref z);

			camPos.x = x;
			camPos.z = z;

			cameraTransform.position = camPos;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// stop deceleration
			isDecelerating = false;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// start deceleration deceleration
			var deltaTimeSec = Time.time - lastDeltaTimeSec; //time between last Drag and Release

			// If the finger rested longer than decelerationTimeoutSec before release, no glide
			// starts.
			if (deltaTimeSec >= decelerationTimeoutSec)
			{
				return;
			}

			isDecelerating = true;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			pointerEntered = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			pointerEntered = false;
		}

		private void decelerate()
		{
			// This runs once per Update, so the glide's length depends on frame rate.
			lastDelta *= DecelerationRate;

			if (Mathf.Abs(lastDelta.x) < MIN_DECELERATION && Mathf.Abs(lastDelta.y) < MIN_DECELERATION)
			{
				isDecelerating = false;
				return;
			}

			var camPos = cameraTransform.position;
			var x = camPos.x + lastDelta.x;
			var z = camPos.z + lastDelta.y;

			clampMovement(ref x, ref z);

			camPos.x = x;
			camPos.z = z;

			cameraTransform.position = camPos;
		}

		private void checkScroll()
		{
			var scrollDelta = 0f;
			var zoomRatio = cameraTransform.position.y * referenceCamHeightRecip;

			if (touchSupported)
			{
				// Exactly two touches count as a pinch. Any other count ends the pinch and lets
				// OnDrag pan again.
				if (Input.touchCount == 2)
				{
					pinching = true;
					Touch touchZero = Input.GetTouch (0);
					Touch touchOne = Input.GetTouch (1);

					// Find the position in the previous frame of each touch.
					Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
					Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

					// Find the magnitude of the vector (the distance) between the touches in each frame.
					float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
					float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

					// Find the difference in the distances between each frame.
					float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
					// Fingers moving apart make the difference negative, which lowers the camera
					// and zooms in. Scaling by height keeps zoom speed proportional to the current
					// height.
					scrollDelta = deltaMagnitudeDiff * zoomRatio;
				}
				else
				{
					pinching = false;
				}
			}
			else
			{
				var mouseScrollDelta = Input.mouseScrollDelta;
				if (mouseScrollDelta.y != 0f)
				{
					// On WebGL each wheel step is cut to a fifth.
					var platformRatio = Application.platform == RuntimePlatform.WebGLPlayer ? PLATFORM_SCROLL_RATIO : 1f;
					scrollDelta = -Input.mouseScrollDelta.y * MouseScrollStep * zoomRatio * platformRatio;
				}
			}

			if (scrollDelta != 0f)
			{
				var startPos = cameraTransform.position;
				var y = startPos.y + scrollDelta;
				if (y > MaxCamHeight)
				{
					y = MaxCamHeight;
				}
				else if (y < MinCamHeight)
				{
					y = MinCamHeight;
				}

				startPos.y = y;
				cameraTransform.position = startPos;
			}
		}

		private void Update()
		{
			if (isDecelerating)
			{
				decelerate();
			}

			// Deceleration runs every frame, but zoom input is read only while the pointer is over
			// this element.
			if (!pointerEntered)
			{
				return;
			}

			checkScroll();
		}
	}
}
