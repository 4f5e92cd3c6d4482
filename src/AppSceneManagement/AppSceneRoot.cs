using UnityEngine;
using System;

namespace AppSceneManagement
{
	// Class: AppSceneRoot
	// A loaded scene can have a single game object with this component
	// which acts as a scene lifecycle event aggregator.  It calls certain IAppSceneStartupItem
	// methods of all components under its game object's children hierarchy during appropriate
	// scene callbacks.
	public class AppSceneRoot : MonoBehaviour
	{
		public bool IsStarted;
		public event Action StartCompleted;
		
		private void Start()
		{
			// The search covers every loaded scene, so a second root anywhere throws during this
			// Start.
			AppSceneRoot[] initContexts = FindObjectsOfType<AppSceneRoot>();
			if(initContexts.Length != 1)
			{
				throw new Exception("Can only have 1 AppSceneRoot.");
			}
			
			// Includes this object itself, and by default only active children. Each Run completes
			// before IsStarted is set, so late subscribers should check IsStarted rather than wait
			// for StartCompleted.
			IAppSceneStartupItem[] startups = GetComponentsInChildren<IAppSceneStartupItem>();
			foreach(IAppSceneStartupItem startup in startups)
			{
				startup.Run();
			}
			IsStarted = true;
			if(StartCompleted != null)
			{
				StartCompleted();
			}
		}	
	}
}
