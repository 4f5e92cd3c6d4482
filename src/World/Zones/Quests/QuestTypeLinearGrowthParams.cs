/*
 * Serializable line settings: slope limited to 0–100 in the Inspector, plus an integer
 * y-intersect.
 */
using System;

namespace World.Zones.Quests
{
    [Serializable]
	public struct QuestTypeLinearGrowthParams
	{
		[UnityEngine.Range(0f, 100f)]
		public float Slope;
		public int Y_Intersect;
	}
}
