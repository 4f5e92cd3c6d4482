using UnityEngine;
using UnityEngine.UI;

namespace TouchToMoveCam
{
	/// <summary>
	/// A button with no visible graphic: its InvisibleHitArea takes the pointer events.
	/// </summary>
	[RequireComponent(typeof(InvisButton.InvisibleHitArea))]
	public class InvisButton : Button
	{
		/// <summary>
		/// A raycast target that draws nothing, giving its rect a hit area without an image.
		/// </summary>
		public class InvisibleHitArea : Graphic
		{
		}
	}
}
