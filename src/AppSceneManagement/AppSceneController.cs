using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using CoRoutine;

namespace AppSceneManagement
{
	// Class: AppSceneController
	// Handles scene transitions and additive scene loads.  This class depends on a CoRoutineRunner.
	public class AppSceneController
	{
		/// <summary>
		/// Raised once per LoadSceneAdditiveAsync call, after the load finishes and an
		/// AdditiveAppSceneRoot has been found.
		/// </summary>
		public event Action<AdditiveAppSceneRoot> AdditiveSceneLoaded;
		
		public string PreviousSceneName
		{
			// The last history entry is the current scene, so the previous one is second from the
			// end. This is null while only the first scene is recorded.
			get{return appSceneHistory.Count > 1 ? appSceneHistory[appSceneHistory.Count-2] : null;}
		}
		
		public AppSceneRoot CurrentAppSceneRoot {get; private set;}
		
		// List which tracks the scene stack.
		private List<string> appSceneHistory = new List<string>();
		private string transitionSceneName;
		private CoRoutineRunner coRoutineRunner;
		
		// Params:
		// firstSceneName - pass this in already loaded in the editor to make sure that there
		//		is always at least 1 scene in memory.  All performed complaints about multi-scene
		//		editing is indeed very annoying.
		// transitionSceneName - the scene placed additively (bottom-most) that handles scene 
		//		transitions.  For example, this scene might consist of a progress bar as the only
		//		UI element that is animated during a scene transition.
		// coRoutineRunner - to facilitate asynch scene loads and transitions.
		public AppSceneController(string firstSceneName, 
		                          string transitionSceneName,
		                          CoRoutineRunner coRoutineRunner)
		{
			appSceneHistory.Add(firstSceneName);
			this.transitionSceneName = transitionSceneName;
			this.coRoutineRunner = coRoutineRunner;
		}
		
		// Method: UnloadAdditiveScene()
		// Unloads a scene that was loaded with loadSceneAdditive.
		// Params:
		// additiveSceneName - name of scene to unload.
		public void UnloadAdditiveScene(string additiveSceneName)
		{
			// Leaves appSceneHistory and CurrentAppSceneRoot untouched.
			SceneManager.UnloadSceneAsync(additiveSceneName);
		}
		
		// Method: LoadSceneAdditiveAsync()
		// Asynchronously loads the specified scene.
		// Params: 
		// sceneName - the scene to load.  This scene must contain an AdditiveAppSceneRoot component,
		//		to signal that the scene has been loaded into memory. 
		public void LoadSceneAdditiveAsync(string sceneName)
		{
			coRoutineRunner.StartCoroutine(loadSceneAdditiveAsync(sceneName));
		}
		
		private IEnumerator loadSceneAdditiveAsync(string nextScene)
		{
			
			AsyncOperation async = SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Additive);
			yield return async;
			// The search covers only the root objects of nextScene.
			AdditiveAppSceneRoot additiveAppSceneRoot = null;
			foreach(GameObject rootObject in SceneManager.GetSceneByName(nextScene).GetRootGameObjects())
			{
				additiveAppSceneRoot = rootObject.GetComponentInChildren<AdditiveAppSceneRoot>();
				if(additiveAppSceneRoot != null)
				{
					break;
				}
			}
			if(additiveAppSceneRoot == null)
			{
				throw new Exception("Additive Scene " + nextScene + " does not contain an AdditiveAppSceneRoot.");
			}
			if(AdditiveSceneLoaded != null)
			{
				AdditiveSceneLoaded(additiveAppSceneRoot);
			}
			
		}
		
		// Method: TransitionToSceneAdditive()
		// Asynchronously loads the specified scene while transitioning from the current
		// scene.  The previous scene is unloaded.
		// Params: 
		// sceneName - the scene to laod.  This scene must contain an AppScneneRoot component to
		//		signal that the scene has been loaded into memory.
		public void TransitionToSceneAdditive(string sceneName)
		{
			coRoutineRunner.StartCoroutine(transitionToSceneAdditiveAsync(sceneName));
		}
		
		private IEnumerator transitionToSceneAdditiveAsync(string sceneName)
		{
			// Destroy current stuff!
			if(CurrentAppSceneRoot != null)
			{
				// Destroy is deferred to the end of the frame, and the old root's scene is
				// unloaded a few steps later.
				GameObject.Destroy(CurrentAppSceneRoot.gameObject);
			}
			// The transition scene is loaded before the current scene is unloaded, so at least one
			// scene stays in memory throughout.
			AsyncOperation transitionAsync = SceneManager.LoadSceneAsync(transitionSceneName, LoadSceneMode.Additive);
			yield return transitionAsync;
			SceneManager.UnloadSceneAsync(appSceneHistory[appSceneHistory.Count-1]);
			AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			yield return async;
			// Unloading the transition scene is not awaited.
			SceneManager.UnloadSceneAsync(transitionSceneName);
			
			// Frames have passed since the old root was destroyed, so the root found here belongs
			// to the newly loaded scene.
			CurrentAppSceneRoot = GameObject.FindObjectOfType<AppSceneRoot>();
			if(CurrentAppSceneRoot == null)
			{
				throw new Exception("Scene " + sceneName + " does not contain an AppSceneRoot.");
			}
			
			// Added only after the root check passes. History only grows; nothing ever removes an
			// entry.
			appSceneHistory.Add(sceneName);
			// cleanup??
			Resources.UnloadUnusedAssets();
			GC.Collect();
			
		}
	}
}
