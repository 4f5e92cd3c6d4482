// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text with TextMeshProUGUI and TextMeshPro,
// TMP_InputField, TMP_Dropdown and FontStyles. They hold text, colour and style, and raise their
// events when a value changes through its setter, as TextMesh Pro does. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	[Flags]
	public enum FontStyles { Normal = 0, Bold = 1 }

	public abstract class TMP_Text : Graphic
	{
		private string content = "";

		public virtual string text
		{
			get { return content; }
			set { content = value ?? ""; }
		}

		public FontStyles fontStyle { get; set; }
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}

	/// <summary>Holds its text and raises onValueChanged as the UI input field does.</summary>
	public class TMP_InputField : UnityEngine.UI.InputField
	{
	}

	public class TMP_Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData() { }

			public OptionData(string text) { this.text = text; }

			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		private int selected;
		private List<OptionData> optionList = new List<OptionData>();
		private DropdownEvent changed = new DropdownEvent();

		public DropdownEvent onValueChanged { get { return changed; } set { changed = value; } }

		public List<OptionData> options { get { return optionList; } set { optionList = value; } }

		/// <summary>
		/// As in TextMesh Pro: ignored while there are no options, else clamped to the option
		/// indexes; raises onValueChanged when it changes.
		/// </summary>
		public int value
		{
			get { return selected; }
			set
			{
				if (value == selected || optionList.Count == 0) return;
				selected = Math.Clamp(value, 0, optionList.Count - 1);
				changed.Invoke(selected);
			}
		}

		public void ClearOptions()
		{
			optionList.Clear();
			selected = 0;
		}

		public void AddOptions(List<string> options)
		{
			foreach (string option in options) optionList.Add(new OptionData(option));
		}
	}
}
