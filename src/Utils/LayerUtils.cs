using UnityEngine;

namespace Utils
{
	public static class LayerUtils
	{
		/// <summary>
		/// Applies to the specified GameObject and all its children recursively.
		/// </summary>
		/// <param name="gameObject">Game object.</param>
		/// <param name="layer">Layer.</param>
		public static void SetLayerRecursively(GameObject gameObject, int layer)
		{
			// Set the layer.
			gameObject.layer = layer;

			// Loop over the children and recursively repeat.
			for (int i = 0; i < gameObject.transform.childCount; i++)
			{
				SetLayerRecursively(gameObject.transform.GetChild(i).gameObject, layer);
			}
		}
	}
}
