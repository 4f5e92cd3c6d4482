using System;
using UnityEngine;

namespace Platforms
{
	/// <summary>
	/// Pairs a platform with the icon the login screen shows on its sign-in button.
	/// </summary>
	[Serializable]
	public class PlatformIcon
	{
		public PlatformType PlatformType;
		public Sprite PlatformIconSprite;
	}
}
