// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic, Image, Text, GraphicRaycaster and
// CanvasScaler. Nothing is drawn; they hold colour, sprite, fill, material and text.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material defaultGraphicMaterial;
		private Material materialRef;

		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		public virtual Color color { get; set; } = Color.white;

		public bool raycastTarget { get; set; } = true;

		/// <summary>As in Unity: the assigned material, else the shared default UI material.</summary>
		public virtual Material material
		{
			get
			{
				if (materialRef != null) return materialRef;
				if (defaultGraphicMaterial == null) defaultGraphicMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
				return defaultGraphicMaterial;
			}
			set { materialRef = value; }
		}
	}

	public class Image : Graphic
	{
		private Sprite overrideRef;
		private float fill = 1f;

		public Sprite sprite { get; set; }

		/// <summary>Reads back the sprite shown: the override if set, else the sprite (as in Unity).</summary>
		public Sprite overrideSprite
		{
			get { return overrideRef != null ? overrideRef : sprite; }
			set { overrideRef = value; }
		}

		public float fillAmount
		{
			get { return fill; }
			set { fill = System.Math.Clamp(value, 0f, 1f); }
		}

		public bool preserveAspect { get; set; }
	}

	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class CanvasScaler : UIBehaviour
	{
	}
}
