using System;
using UnityEngine;

namespace UI.WorldMap
{
	/// <summary>
	/// Where a zone's banner sits on the world map: position and size as fractions of the map
	/// image.
	/// </summary>
	[Serializable]
	public class ZoneMapPlacementData
	{
		public int ZoneIndex;
		public Vector2 NormalizedPosition;
		public Vector2 NormalizedDimensions;
	}
}
