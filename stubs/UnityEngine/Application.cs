// Stand-ins for Unity's Application, Time, Debug, Screen, SystemInfo, QualitySettings and Input.
// Application.persistentDataPath is the folder that the environment variable
// UNITY_PERSISTENT_DATA_PATH names (else ./persistent-data). Time follows Engine.Frame. Debug
// writes to the console. Input answers the axes that the host presses for one frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer, Android, WebGLPlayer }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "persistent-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static bool isEditor { get { return false; } }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>Set once the game asks to quit; the host ends its loop.</summary>
		public static bool QuitRequested { get; private set; }

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit() { QuitRequested = true; }
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get { return time; } }
		public static float unscaledDeltaTime { get { return deltaTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float seconds)
		{
			time += seconds;
			deltaTime = seconds;
			frameCount++;
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		public static bool fullScreen { get; set; } = true;
	}

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "Host"; } }
		public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return 4096; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static class Input
	{
		private static readonly HashSet<string> pressed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private static int pressedFrame = -1;

		static Input()
		{
			// A press is cleared only by a later read, so an engine reset forgets it too.
			Engine.Resetting += () =>
			{
				pressed.Clear();
				pressedFrame = -1;
			};
		}

		/// <summary>Stand-in only: holds an axis (such as "Back") at 1 for the next frame.</summary>
		public static void Press(string axisName)
		{
			pressed.Add(axisName);
			pressedFrame = Time.frameCount + 1;
		}

		public static float GetAxisRaw(string axisName)
		{
			if (Time.frameCount > pressedFrame) pressed.Clear();
			return pressed.Contains(axisName) ? 1f : 0f;
		}

		/// <summary>A key held when the engine is reset is let go (frames count from 0 again).</summary>
		internal static void Reset()
		{
			pressed.Clear();
			pressedFrame = -1;
		}

		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
	}
}
