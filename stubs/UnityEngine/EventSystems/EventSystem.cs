// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour (base of the UI components), the
// EventSystem with `current`, the StandaloneInputModule, PointerEventData and the pointer and drag
// handler interfaces. No input is read; a caller that plays the user invokes the handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

		static EventSystem()
		{
			Engine.Resetting += () => enabledSystems.Clear();
		}

		/// <summary>The first enabled EventSystem, as in Unity; null when none is enabled.</summary>
		public static EventSystem current { get { return enabledSystems.Count == 0 ? null : enabledSystems[0]; } }

		private void OnEnable()
		{
			if (!enabledSystems.Contains(this)) enabledSystems.Add(this);
		}

		private void OnDisable()
		{
			enabledSystems.Remove(this);
		}
	}

	public class StandaloneInputModule : UIBehaviour
	{
	}

	public class PointerEventData
	{
		public Vector2 delta { get; set; }
	}

	public interface IPointerEnterHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}
}
