using UnityEngine;
using System;

namespace DIFramework
{
	// Class: AppContext
	// Intended to be placed in the bootstrap scene.  This component stores the application's
	// dependency container and persists across scene loads.
	public class AppContext : MonoBehaviour
	{
		// PROPERTIES
		
		public DependencyContainer DependencyContainer {get; private set;}
		private static AppContext _instance;
		
		public static AppContext Instance
		{
			get
			{
				if(_instance == null)
				{
					GameObject go = new GameObject("AppContext");
					_instance = go.AddComponent<AppContext>();
				}
				return _instance;
			}
		}
		
		public static DependencyContainer Container
		{
			get
			{
				// Reading Container creates the context on first use if none exists.
				return Instance.DependencyContainer;
			}
		}
		
		public static bool HasInstance
		{
			get
			{
				return _instance != null;
			}
		}
		
		// Destroys the game object that this component is attached to and clears
		// the sirngleton reference.
		public static void DestroyContext()
		{
			if(!HasInstance)
			{
				return;
			}
			
			// The game object is destroyed at the end of the frame, but _instance is cleared now.
			// A call to Instance in the same frame therefore builds a fresh context.
			GameObject.Destroy(_instance.gameObject);
			_instance = null;
		}
		
		private void Awake()
		{
			// On lazy creation, Awake runs inside AddComponent, before Instance assigns _instance,
			// so this check passes.
			if(_instance != null)
			{
				throw new Exception("There may only be 1 AppContext instance");
			}
			this.DependencyContainer = new DependencyContainer();
			_instance = this;
			// Applies to the component's root game object, keeping the container across scene
			// loads.
			DontDestroyOnLoad(this);
		}
	}
}
