using System;

namespace Tutorial
{
	/// <summary>
	/// Marks a scene object, found by name, with an arrow, a ring or both. An empty name means
	/// the step marks nothing in the world.
	/// </summary>
	[Serializable]
	public class WorldIndicator
	{
		public string GameObjectName;
		public bool Arrow;
		public bool Ring;
	}
}
