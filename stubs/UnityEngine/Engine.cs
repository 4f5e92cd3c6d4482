// Stand-in for the Unity engine's player loop. Engine.Frame(seconds) is the one stand-in-only
// call that the host and the tests use to advance simulated time by one frame: pending scene
// loads, Starts, Updates, coroutines, tweens, LateUpdates, end-of-frame coroutines, then destroys.
// Engine.Build(action) creates objects "from an asset": their serialized fields are filled as
// Unity's deserializer leaves them before Awake and OnEnable run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<Component, ComponentState> states = new Dictionary<Component, ComponentState>();
		private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		private static readonly HashSet<Component> unbuilt = new HashSet<Component>();
		/// <summary>Behaviours that have woken and not started yet, in the order they woke.</summary>
		private static readonly List<Behaviour> unstarted = new List<Behaviour>();
		private static List<Component> buildBatch;

		/// <summary>Tweens and other per-frame stand-ins hook in here; run after coroutines.</summary>
		internal static event Action Tick;

		/// <summary>Other stand-ins forget their state here when the engine is reset.</summary>
		internal static event Action Resetting;

		private class ComponentState
		{
			public bool Awoken;
			public bool DestroyCalled;
			public bool Started;
			public bool Enabled;
		}

		internal static Scene DontDestroyScene { get { return SceneManager.DontDestroyOnLoadScene; } }

		internal static Scene TargetScene { get { return SceneManager.CreationTarget; } }

		internal static bool BuildingAsset { get; set; }

		/// <summary>
		/// Stand-in only: the components that an object made from an asset carries beside a
		/// component of the key type, as the game's prefabs and scenes hold them (the host fills it).
		/// </summary>
		public static readonly Dictionary<Type, Type[]> Companions = new Dictionary<Type, Type[]>();

		/// <summary>
		/// Stand-in only: how the game's prefabs arrange the objects around a component of the key
		/// type, applied to a prefab after its serialized fields are filled (the host fills it).
		/// </summary>
		public static readonly Dictionary<Type, Action<Component>> Shapes = new Dictionary<Type, Action<Component>>();

		/// <summary>Advances one frame of simulated time.</summary>
		public static void Frame(float seconds)
		{
			Time.Advance(seconds);
			SceneManager.ProcessPending();
			RunStarts();
			foreach (Behaviour b in Behaviours()) if (CanRun(b)) Call(b, "Update");
			Coroutines.Tick(false);
			foreach (Action tick in Tick?.GetInvocationList() ?? new Delegate[0])
			{
				try
				{
					tick();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			RunStarts();
			foreach (Behaviour b in Behaviours()) if (CanRun(b)) Call(b, "LateUpdate");
			Coroutines.Tick(true);
			ProcessDestroys();
		}

		/// <summary>Runs frames of the given length until the given time has passed.</summary>
		public static void Run(float seconds, float frameSeconds = 0.1f)
		{
			for (float t = 0f; t < seconds - 1e-4f; t += frameSeconds) Frame(Math.Min(frameSeconds, seconds - t));
		}

		/// <summary>
		/// Creates objects as a scene or a prefab holds them: fields that Unity serializes and that
		/// are still null after <paramref name="build"/> are filled, then Awake and OnEnable run.
		/// </summary>
		public static void Build(Action build) { Build(build, false); }

		internal static void Build(Action build, bool asAsset)
		{
			List<Component> outer = buildBatch;
			bool outerAsset = BuildingAsset;
			var batch = buildBatch = new List<Component>();
			BuildingAsset = asAsset;
			try
			{
				build();
				for (int i = 0; i < batch.Count; i++) SerializedFields.Fill(batch[i]);
			}
			finally
			{
				buildBatch = outer;
				BuildingAsset = outerAsset;
			}
			unbuilt.ExceptWith(batch);
			foreach (Component c in batch)
			{
				if (c.gameObject.activeInHierarchy) Awaken(c);
			}
		}

		/// <summary>Destroys every object and forgets all scenes, time and caches (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			states.Clear();
			pendingDestroys.Clear();
			unbuilt.Clear();
			unstarted.Clear();
			Coroutines.Clear();
			Resetting?.Invoke();
			Time.Reset();
			Input.Reset();
			Random.Reset();
			SceneManager.Reset();
			Resources.Reset();
			SerializedFields.Reset();
			PlayerPrefs.Reset();
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		/// <summary>Stand-in only: every object that is not destroyed, in creation order.</summary>
		public static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed).ToList(); }

		private static IEnumerable<Behaviour> Behaviours()
		{
			return objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).ToList();
		}

		private static ComponentState State(Component c)
		{
			ComponentState s;
			if (!states.TryGetValue(c, out s)) states[c] = s = new ComponentState();
			return s;
		}

		private static bool CanRun(Behaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && State(b).Started;
		}

		private static void RunStarts()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				unstarted.RemoveAll(b => b.destroyed);
				var pending = unstarted.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();
				if (pending.Count == 0) return;
				foreach (Behaviour b in pending)
				{
					if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy || State(b).Started) continue;
					State(b).Started = true;
					unstarted.Remove(b);
					Call(b, "Start");
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (buildBatch != null)
			{
				buildBatch.Add(c);
				unbuilt.Add(c);
				return;
			}
			if (c.gameObject.isAsset) return;
			if (c.gameObject.activeInHierarchy) Awaken(c);
		}

		private static void Awaken(Component c)
		{
			if (c.destroyed || unbuilt.Contains(c)) return;
			ComponentState s = State(c);
			if (!s.Awoken)
			{
				s.Awoken = true;
				if (c is Behaviour woken) unstarted.Add(woken);
				Call(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !s.Enabled && !c.destroyed && c.gameObject.activeInHierarchy)
			{
				s.Enabled = true;
				Call(c, "OnEnable");
			}
		}

		internal static void Activated(GameObject go)
		{
			foreach (GameObject o in Subtree(go))
			{
				if (!o.activeInHierarchy) continue;
				foreach (Component c in o.components.ToList()) Awaken(c);
			}
		}

		internal static void Deactivated(GameObject go)
		{
			foreach (GameObject o in Subtree(go))
			{
				foreach (Component c in o.components.ToList())
				{
					if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
					ComponentState s = State(c);
					if (s.Enabled)
					{
						s.Enabled = false;
						Call(c, "OnDisable");
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			ComponentState s = State(b);
			if (!s.Awoken || !b.gameObject.activeInHierarchy) return;
			if (b.enabled && !s.Enabled)
			{
				s.Enabled = true;
				Call(b, "OnEnable");
			}
			else if (!b.enabled && s.Enabled)
			{
				s.Enabled = false;
				Call(b, "OnDisable");
			}
		}

		private static List<GameObject> Subtree(GameObject go)
		{
			var list = new List<GameObject> { go };
			for (int i = 0; i < list.Count; i++) list.AddRange(list[i].transform.children.Select(t => t.gameObject));
			return list;
		}

		internal static void ScheduleDestroy(Object obj, float at)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, at));
		}

		private static void ProcessDestroys()
		{
			var due = pendingDestroys.Where(p => p.Value <= Time.time + 1e-5f).ToList();
			foreach (var p in due)
			{
				pendingDestroys.Remove(p);
				DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivated(go);
				List<GameObject> tree = Subtree(go).ToList();
				// As in Unity, each OnDestroy runs while the other components of the tree are still there.
				foreach (GameObject o in tree) foreach (Component c in o.components.ToList()) OnDestroying(c);
				foreach (GameObject o in tree)
				{
					foreach (Component c in o.components.ToList()) DestroyComponent(c);
					o.destroyed = true;
					objects.Remove(o);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
			else if (obj is Transform t)
			{
				DestroyNow(t.gameObject);
			}
			else if (obj is Component c)
			{
				if (c is Behaviour && State(c).Enabled)
				{
					State(c).Enabled = false;
					Call(c, "OnDisable");
				}
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			OnDestroying(c);
			c.destroyed = true;
			states.Remove(c);
		}

		private static void OnDestroying(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			if (!State(c).Awoken || State(c).DestroyCalled) return;
			State(c).DestroyCalled = true;
			Call(c, "OnDestroy");
		}

		/// <summary>Calls a Unity message (Awake, Start, Update...) if the component declares it.</summary>
		internal static void Call(Component c, string message, params object[] args)
		{
			MethodInfo m = FindMessage(c.GetType(), message, args.Length);
			if (m == null) return;
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		private static MethodInfo FindMessage(Type type, string message, int argCount)
		{
			string key = type.FullName + "." + message + "/" + argCount;
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(mi => mi.Name == message && mi.GetParameters().Length == argCount);
			}
			methodCache[key] = m;
			return m;
		}

		/// <summary>Raises a message with arguments on every live behaviour, such as OnApplicationFocus.</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (Behaviour b in Behaviours()) if (b.isActiveAndEnabled) Call(b, message, args);
		}

		/// <summary>An abstract component type asked for by a field or AddComponent gets its first concrete subclass.</summary>
		internal static Type ConcreteTypeFor(Type abstractType)
		{
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
				.First(t => abstractType.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface);
		}
	}
}
