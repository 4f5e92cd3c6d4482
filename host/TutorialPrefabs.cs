// What the prefabs that the tutorial points at hold for it, as Unity's prefab files would: the
// HUD's root carries the Canvas under which the tutorial's UI arrows are placed.
using UI.Hud;
using UnityEngine;

namespace Host
{
	public static class TutorialPrefabs
	{
		public static void Declare()
		{
			Engine.Companions[typeof(HudUIView)] = new[] { typeof(Canvas) };
		}
	}
}
