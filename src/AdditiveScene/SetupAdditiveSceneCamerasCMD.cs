using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdditiveScene
{
	/// <summary>
	/// The 2D camera is never touched; if several cameras carry the 3D name, the last one found is
	/// returned.
	/// </summary>
	public static class SetupAdditiveSceneCamerasCMD
	{
		/// <summary>
		/// disables all the cameras in the scene except the 2D and 3D ones and returns the 3D camera for additive scene, throws if a 3D camera is not found
		/// </summary>
		public static void SetupCameras(string cameraName3D, string cameraName2D, out List<Camera> disabledCameras, out Camera camera3D)
		{
			Camera[] cameraComponents = GameObject.FindObjectsOfType<Camera>();

			disabledCameras = new List<Camera>();
			camera3D = null;

			for (int tra = 0; tra < cameraComponents.Length; tra++)
			{
				if (cameraComponents[tra].name == cameraName3D)
				{
					camera3D = cameraComponents[tra];
				}
				else if (cameraComponents[tra].name != cameraName2D)
				{
					// Only cameras that were enabled are recorded, so re-enabling the list
					// restores exactly the previous state.
					if (cameraComponents[tra].enabled)
					{
						disabledCameras.Add(cameraComponents[tra]);
						cameraComponents[tra].enabled = false;
					}
				}
			}

			// Cameras disabled above stay disabled when this throws.
			if (camera3D == null)
			{
				throw new Exception("Additive Scene must have a camera named " + cameraName3D + ".");
			}
		}
	}
}
