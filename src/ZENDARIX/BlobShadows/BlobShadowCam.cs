using UnityEngine;

namespace ZENDARIX.BlobShadows
{
	/// <summary>
	/// The camera that draws the blob shadow geometry. It renders only on demand: casters set
	/// CastersChanged when their shadows move or appear, and the next LateUpdate redraws once.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class BlobShadowCam : MonoBehaviour
	{
		public bool CastersChanged;

		private Camera shadowCamera;

		private void Awake()
		{
			shadowCamera = GetComponent<Camera>();
			// Disabled so that it draws only when asked to.
			shadowCamera.enabled = false;
		}

		private void LateUpdate()
		{
			if (!CastersChanged)
			{
				return;
			}
			CastersChanged = false;
			shadowCamera.Render();
		}
	}
}
