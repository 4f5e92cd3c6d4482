/*
 * Serializable decay settings: rate limited to 0.3–100 in the Inspector, base turns, lower limit.
 */
using System;

namespace World.Zones.Quests
{
    [Serializable]
	public struct QuestTypeLinearDecayParams
	{
		[UnityEngine.Range(0.3f, 100f)]
		public float DecreaseRate;
		public int BaseTurns;
		public int LowerLimit;
	}
}
