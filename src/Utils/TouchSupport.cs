using UnityEngine;

namespace Utils
{
	public static class TouchSupport
	{
		/// <summary>
		/// True on Android and iOS, whose input is touch; elsewhere the mouse is used.
		/// </summary>
		public static bool IsMobileTouchSupported()
		{
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}
}
