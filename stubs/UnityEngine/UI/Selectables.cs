// Stand-in for Unity's selectable UI controls (UnityEngine.UI): Selectable, Button, Toggle,
// Slider, InputField and Dropdown. They hold their values and, as in Unity, raise their events
// when a value changes through its setter. Nothing is drawn and no input is read.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		private Image imageRef;

		public bool interactable { get; set; } = true;

		/// <summary>
		/// The control's target Image: as a control made in Unity's editor has, the Image on its own
		/// object (one is added if the object has none).
		/// </summary>
		public Image image
		{
			get
			{
				if (imageRef == null) imageRef = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
				return imageRef;
			}
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent clicked = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool on;
		private ToggleEvent changed = new ToggleEvent();

		public ToggleEvent onValueChanged { get { return changed; } set { changed = value; } }

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				changed.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float current;
		private float min;
		private float max = 1f;
		private SliderEvent changed = new SliderEvent();

		public SliderEvent onValueChanged { get { return changed; } set { changed = value; } }

		/// <summary>Clamped to [minValue, maxValue]; raises onValueChanged when it changes.</summary>
		public float value
		{
			get { return current; }
			set
			{
				float clamped = value < min ? min : value > max ? max : value;
				if (current == clamped) return;
				current = clamped;
				changed.Invoke(clamped);
			}
		}

		public float minValue
		{
			get { return min; }
			set
			{
				min = value;
				this.value = current;
			}
		}

		public float maxValue
		{
			get { return max; }
			set
			{
				max = value;
				this.value = current;
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private string content = "";
		private OnChangeEvent changed = new OnChangeEvent();

		public OnChangeEvent onValueChanged { get { return changed; } set { changed = value; } }

		public string text
		{
			get { return content; }
			set
			{
				string v = value ?? "";
				if (content == v) return;
				content = v;
				changed.Invoke(v);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		private DropdownEvent changed = new DropdownEvent();

		public DropdownEvent onValueChanged { get { return changed; } set { changed = value; } }
	}
}
