/*
 * Serializable prerequisite of zone-based node index and zero-based minimum level, with an
 * Inspector-hidden met flag.
 */
using System;
using UnityEngine;

namespace World.Zones.Quests
{
	[Serializable]
	public struct QuestNodePrereqModel
	{
		[HideInInspector]
		public bool requirmentMet;
        public int QuestNodeZoneBasedIndex;
		public int ZeroBasedMinLevel;
	}
}
