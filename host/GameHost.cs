// The host's loop and commands: `wait SECONDS` runs frames, `show` prints the active objects with
// their texts and buttons, `click NAME [N]` presses the active Button (or touches the object that
// takes pointer events, shown as [touch]) whose object name or path ends with NAME (the Nth), `type NAME
// TEXT` sets an input field, `toggle NAME` flips a toggle, `key NAME` presses a key or axis (such
// as Back) for one frame, `focus off|on` tells the game that the application lost or regained
// focus, `quit` ends.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public class GameHost
	{
		public const float FrameSeconds = 0.1f;

		private readonly TextWriter output;

		public GameHost(TextWriter output)
		{
			this.output = output;
		}

		public bool Quit { get; private set; }

		/// <summary>Loads the Boot scene, as Unity does at launch, and runs its first frame.</summary>
		public void Start()
		{
			SceneBuilder.DeclarePrefabContents();
			SceneManager.sceneLoaded += (scene, mode) => SceneBuilder.Build(scene.name);
			SceneManager.LoadScene(SceneBuilder.BOOT);
			Engine.Frame(FrameSeconds);
		}

		public void Wait(float seconds)
		{
			Engine.Run(seconds, FrameSeconds);
		}

		public void Execute(string line)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) return;
			try
			{
				switch (parts[0])
				{
					case "wait": Wait(float.Parse(parts[1], CultureInfo.InvariantCulture)); break;
					case "show": output.Write(Show()); break;
					case "click": Click(parts[1], parts.Length > 2 ? int.Parse(parts[2]) : 1); break;
					case "type": Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
					case "toggle": Toggle(parts[1]); break;
					case "key": Input.Press(parts[1]); Engine.Frame(FrameSeconds); break;
					case "focus": Engine.Broadcast("OnApplicationFocus", parts[1] == "on"); Engine.Frame(FrameSeconds); break;
					case "quit": Quit = true; break;
					default: output.WriteLine("unknown command: " + parts[0]); break;
				}
			}
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidOperationException)
			{
				output.WriteLine("! " + e.Message);
			}
			Quit |= Application.QuitRequested;
		}

		/// <summary>The loaded scenes and, under each, the active objects that show a text or a control.</summary>
		public string Show()
		{
			var text = new StringBuilder();
			foreach (var group in Engine.LiveObjects().Where(g => g.activeInHierarchy).GroupBy(g => g.scene.name ?? ""))
			{
				text.AppendLine("[" + group.Key + "]");
				foreach (GameObject go in group)
				{
					string details = Describe(go);
					if (details.Length > 0) text.AppendLine("  " + PathOf(go) + details);
				}
			}
			return text.ToString();
		}

		/// <summary>Presses the nth (from 1, in the order `show` lists them) such button, for a list whose entries share a name.</summary>
		public void Click(string name, int nth = 1)
		{
			// Unity delivers no input while the game has switched its EventSystem off (a camera tween).
			if (EventSystem.current == null && Engine.LiveObjects().Any(g => g.GetComponent<EventSystem>() != null)) throw new InvalidOperationException("input is off for now (EventSystem disabled); wait and retry");
			Button button = Find<Button>(name).Where(b => b.interactable).Skip(nth - 1).FirstOrDefault();
			IPointerUpHandler pressable = button == null ? Find<IPointerUpHandler>(name).Skip(nth - 1).FirstOrDefault() : null;
			if (button == null && pressable == null) throw new InvalidOperationException("no active button " + name);
			try
			{
				if (button != null) button.onClick.Invoke();
				else
				{
					// A touch on an object that takes pointer events, such as a quest node in a zone.
					(pressable as IPointerDownHandler)?.OnPointerDown(new PointerEventData());
					pressable.OnPointerUp(new PointerEventData());
				}
			}
			catch (Exception e)
			{
				// Unity's event system logs an exception that a listener throws and goes on.
				Debug.LogException(e);
			}
			Engine.Frame(FrameSeconds);
		}

		/// <summary>Flips the active, interactable Toggle whose object name or path ends with NAME, as a tap on it does.</summary>
		public void Toggle(string name)
		{
			Toggle toggle = Find<Toggle>(name).FirstOrDefault(t => t.interactable);
			if (toggle == null) throw new InvalidOperationException("no active toggle " + name);
			toggle.isOn = !toggle.isOn;
			Engine.Frame(FrameSeconds);
		}

		public void Type(string name, string value)
		{
			InputField field = Find<InputField>(name).FirstOrDefault();
			if (field == null) throw new InvalidOperationException("no active input field " + name);
			field.text = value;
			Engine.Frame(FrameSeconds);
		}

		private static System.Collections.Generic.IEnumerable<T> Find<T>(string name) where T : class
		{
			return Engine.LiveObjects().Where(g => g.activeInHierarchy && ("/" + PathOf(g)).EndsWith("/" + name))
				.Select(g => g.GetComponent<T>()).Where(c => c != null);
		}

		private static string Describe(GameObject go)
		{
			var parts = new StringBuilder();
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is Button b) parts.Append(b.interactable ? " [button]" : " [button, disabled]");
				else if (c is IPointerUpHandler && go.GetComponent<Button>() == null) parts.Append(" [touch]");
				else if (c is TMPro.TMP_Text t && !string.IsNullOrEmpty(t.text)) parts.Append(" \"" + t.text.Replace("\n", "\\n") + "\"");
				else if (c is Text ut && !string.IsNullOrEmpty(ut.text)) parts.Append(" \"" + ut.text.Replace("\n", "\\n") + "\"");
				else if (c is InputField f) parts.Append(" [input \"" + f.text + "\"]");
				else if (c is Toggle tg) parts.Append(tg.isOn ? " [toggle on]" : " [toggle off]");
			}
			return parts.ToString();
		}

		private static string PathOf(GameObject go)
		{
			return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
		}
	}
}
