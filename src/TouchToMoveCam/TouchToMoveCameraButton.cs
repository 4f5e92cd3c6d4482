/*
 * Lets a clickable hit area also pan the camera. Every pointer event is forwarded to the
 * TouchToMoveCamera found in the scene during Awake, and Clicked fires on release only if no drag
 * event arrived between press and release.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TouchToMoveCam
{
	[RequireComponent(typeof(InvisButton.InvisibleHitArea))]
	public class TouchToMoveCameraButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public event Action Clicked;
		private bool active;
		private TouchToMoveCamera touchToMoveCamera;

		private void Awake()
		{
			// Gets the first TouchToMoveCamera found, or null when none exists.
			touchToMoveCamera = FindObjectOfType<TouchToMoveCamera> ();
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Any drag event cancels the pending click.
			active = false;
			touchToMoveCamera.OnDrag (eventData);
			
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			active = true;
			touchToMoveCamera.OnPointerDown (eventData);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			touchToMoveCamera.OnPointerEnter (eventData);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			touchToMoveCamera.OnPointerExit (eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			touchToMoveCamera.OnPointerUp (eventData);
			if (active == true && Clicked != null)
			{
				Clicked ();
			}
		}
	}
}
