// Stand-in for Unity's UI layout components (UnityEngine.UI): ScrollRect, LayoutGroup,
// GridLayoutGroup and ContentSizeFitter. Nothing is laid out or scrolled.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		private RectTransform viewportRect;
		private RectTransform contentRect;
		private ScrollRectEvent changed = new ScrollRectEvent();

		public ScrollRectEvent onValueChanged { get { return changed; } set { changed = value; } }

		/// <summary>
		/// The child "Viewport", as a scroll view made in Unity's editor has; made when first asked
		/// for, since the scene data that would assign it is not here.
		/// </summary>
		public RectTransform viewport
		{
			get
			{
				if (viewportRect == null) viewportRect = Child(transform, "Viewport");
				return viewportRect;
			}
		}

		/// <summary>The child "Content" of the viewport, made like <see cref="viewport"/>.</summary>
		public RectTransform content
		{
			get
			{
				if (contentRect == null) contentRect = Child(viewport, "Content");
				return contentRect;
			}
		}

		private static RectTransform Child(Transform parent, string name)
		{
			var found = parent.Find(name) as RectTransform;
			if (found != null) return found;
			var rect = (RectTransform)new GameObject(name).AddComponent(typeof(RectTransform));
			rect.SetParent(parent, false);
			return rect;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
	}
}
