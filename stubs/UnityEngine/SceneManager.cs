// Stand-in for Unity's SceneManager, Scene and AsyncOperation. A load or unload asked for now
// happens at the start of the next frame. A loaded scene raises sceneLoaded while it is the scene
// that new objects go to: the host answers it by creating that scene's objects. Unloading
// destroys the scene's objects; DontDestroyOnLoad objects stay.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;

		public string name { get { return SceneManager.NameOf(handle); } }

		public GameObject[] GetRootGameObjects()
		{
			int h = handle;
			return Engine.LiveObjects().Where(g => g.transform.parent == null && g.sceneRef.handle == h).ToArray();
		}

	}

	public static class SceneManager
	{
		private class Pending
		{
			public string Name;
			public bool Unload;
			public LoadSceneMode Mode;
			public AsyncOperation Operation;
		}

		private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		private static readonly List<int> loaded = new List<int>();
		private static readonly List<Pending> pending = new List<Pending>();
		private static int nextHandle = 2;
		private static int active;
		private static int loading;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static Scene DontDestroyOnLoadScene { get { return new Scene { handle = 1 }; } }

		internal static Scene CreationTarget { get { return new Scene { handle = loading != 0 ? loading : active }; } }

		internal static string NameOf(int handle)
		{
			if (handle == 1) return "DontDestroyOnLoad";
			string n;
			return names.TryGetValue(handle, out n) ? n : null;
		}

		public static Scene GetActiveScene() { return new Scene { handle = active }; }

		public static bool SetActiveScene(Scene scene)
		{
			if (!loaded.Contains(scene.handle)) return false;
			active = scene.handle;
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene { handle = loaded.FirstOrDefault(h => names[h] == name) };
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }

		/// <summary>
		/// Any scene name loads here, as an empty scene whose objects the sceneLoaded handlers
		/// make, while Unity logs an error and returns null for a scene that is not in the build
		/// settings.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			pending.Add(new Pending { Name = sceneName, Mode = mode, Operation = op });
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			pending.Add(new Pending { Name = sceneName, Unload = true, Operation = op });
			return op;
		}

		internal static void ProcessPending()
		{
			var now = pending.ToList();
			pending.Clear();
			foreach (Pending p in now)
			{
				if (p.Unload) Unload(p.Name);
				else Load(p.Name, p.Mode);
				p.Operation.isDone = true;
			}
		}

		private static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (int h in loaded.ToList()) Unload(names[h]);
			}
			int handle = nextHandle++;
			names[handle] = sceneName;
			loaded.Add(handle);
			if (active == 0) active = handle;
			int outer = loading;
			loading = handle;
			try
			{
				sceneLoaded?.Invoke(new Scene { handle = handle }, mode);
			}
			finally
			{
				loading = outer;
			}
		}

		/// <summary>
		/// Unlike Unity, which will not unload the last loaded scene, this unloads it too,
		/// destroying its root objects and leaving no active scene (handle 0).
		/// </summary>
		private static void Unload(string sceneName)
		{
			int handle = loaded.FirstOrDefault(h => names[h] == sceneName);
			if (handle == 0) return;
			foreach (GameObject go in new Scene { handle = handle }.GetRootGameObjects()) Engine.DestroyNow(go);
			loaded.Remove(handle);
			if (active == handle) active = loaded.FirstOrDefault();
		}

		internal static void Reset()
		{
			names.Clear();
			loaded.Clear();
			pending.Clear();
			active = 0;
			loading = 0;
			sceneLoaded = null;
		}
	}
}
