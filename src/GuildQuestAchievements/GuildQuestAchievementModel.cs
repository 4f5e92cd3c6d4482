/*
 * Asset-backed data for one achievement: the action kind and its requirement, an optional zone,
 * the enum key, progress values sent to the achievement queue, and a completed flag.
 */
using System;
using UnityEngine;
namespace GuildQuestAchievements
{
	[Serializable]
	[CreateAssetMenu( fileName = "AchievementName_GuildQuestAchievementModel", menuName = "GuildQuest/GuildQuestAchievementModel", order = 1)]
	public class GuildQuestAchievementModel : ScriptableObject
	{
		// Data
		public AchievementActionType AchievementActionType;
		public int Requrement;
		public string ZoneID = string.Empty;
		// Serialized
		public GuildQuestAchievements achievement;
		/// <summary>
		/// Dispatchers compare against and update these two values, and both are forwarded with
		/// every queued update.
		/// </summary>
		public uint indicateValue;
		public uint maxValue;
		[HideInInspector]
		public bool completed = false; // This value is overwrite from the playfab response
	}
}
