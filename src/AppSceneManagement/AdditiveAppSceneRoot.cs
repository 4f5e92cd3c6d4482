using UnityEngine;

namespace AppSceneManagement
{
	// Class: AdditiveAppSceneRoot
	// An additive scene can have a single game object with this component,
	// which marks that the scene has been loaded into memory.
	public class AdditiveAppSceneRoot : MonoBehaviour
	{
		
	}
}
