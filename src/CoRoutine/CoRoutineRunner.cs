/*
 * A persistent host for coroutines. Instance creates it lazily, and Awake rejects duplicates and
 * keeps it across scene loads.
 */
using UnityEngine;

namespace CoRoutine
{
	public class CoRoutineRunner : MonoBehaviour
	{
		private static CoRoutineRunner _instance;

		// For lazy instantiation outside of scene
		public static CoRoutineRunner Instance
		{
			get
			{
				if(_instance == null)
				{
					GameObject go = new GameObject("CoRoutineRunner");
					_instance = go.AddComponent<CoRoutineRunner>();
				}
				return _instance;
			}
		}
		void Awake()
		{
			CoRoutineRunner[] inits = GameObject.FindObjectsOfType<CoRoutineRunner>();
			// Awake throws if a second runner exists.
			if(inits != null && inits.Length > 1)
			{
				throw new System.Exception("Can only have 1 CoRoutineRunner.");
			}
			DontDestroyOnLoad(gameObject);
		}
		

	}
}
