using System;

namespace Tutorial
{
	/// <summary>
	/// Points an arrow at a UI object, found by name. An empty name means the step shows no UI
	/// arrow.
	/// </summary>
	[Serializable]
	public class UIArrowIndicator
	{
		public string GameObjectName;
		public UIArrowOrientation UIArrowOrientation;
	}
}
