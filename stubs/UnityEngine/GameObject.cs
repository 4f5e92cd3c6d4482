// Stand-in for Unity's GameObject: components with their lifecycle (Awake and OnEnable on
// AddComponent when active, OnEnable/OnDisable on SetActive), the GetComponent family (interfaces
// included), and the scene that the object belongs to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Scene sceneRef;
		internal bool isAsset;
		private bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			sceneRef = Engine.TargetScene;
			isAsset = Engine.BuildingAsset;
			Engine.Register(this);
			AddComponentInternal(typeof(Transform));
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public Scene scene { get { return transform.root.gameObject.sceneRef; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!active || destroyed) return false;
				Transform p = transform.parent;
				return p == null ? !isAsset : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool wasActive = activeInHierarchy;
			active = value;
			bool nowActive = activeInHierarchy;
			if (wasActive && !nowActive) Engine.Deactivated(this);
			else if (!wasActive && nowActive) Engine.Activated(this);
		}

		internal void MoveToScene(Scene scene)
		{
			sceneRef = scene;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
			{
				if (componentType == typeof(RectTransform) && !(transform is RectTransform)) components[0] = transform.ToRect();
				return transform;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			Component c = AddComponentInternal(componentType);
			Engine.ComponentAdded(c);
			return c;
		}

		internal Component AddComponentRaw(Type componentType)
		{
			Component c = AddComponentInternal(componentType);
			Engine.ComponentAdded(c);
			return c;
		}

		private Component AddComponentInternal(Type componentType)
		{
			// Unity does not add a component of an abstract type; here its first concrete subclass
			// is created instead.
			if (componentType.IsAbstract) componentType = Engine.ConcreteTypeFor(componentType);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			CollectInChildren(this, includeInactive, found);
			return found.ToArray();
		}

		private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy && !go.isAsset) || (!includeInactive && !go.activeSelf)) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToArray()) CollectInChildren(child.gameObject, includeInactive, found);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy && !t.gameObject.isAsset) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>
		/// Inactive parents are searched too, whereas Unity's GetComponentsInParent skips inactive
		/// objects unless includeInactive is true.
		/// </summary>
		public T[] GetComponentsInParent<T>()
		{
			var found = new List<T>();
			for (Transform t = transform; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		/// <summary>
		/// Matches the object's own name only; Unity's Find also takes a slash-separated path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}
}
