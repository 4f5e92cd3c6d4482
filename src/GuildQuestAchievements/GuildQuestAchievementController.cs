/*
 * Bridges the game's achievement dispatchers to an AchievementController it builds and registers
 * in the container. Each value of the GuildQuestAchievements enum is seeded as an empty entry.
 * When player stats arrive, every dispatcher's models get their completed flags from the fetched
 * list, then the dispatcher re-runs its checks. Updates raised by dispatchers are queued on the
 * AchievementController with their indicate and max values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.AchievementManager;
using Platforms;
using DIFramework;
using GuildQuestAchievements.Dispatchers;

namespace GuildQuestAchievements
{
	public class GuildQuestAchievementController
	{
		private AchievementController achievementController;
		private List<GuildQuestAchievementDispatcherBase> dispatchers = new List<GuildQuestAchievementDispatcherBase>();

		public GuildQuestAchievementController()
		{
			PlatformAccount platformAccount = DIFramework.AppContext.Container.GetRegisteredInstance<PlatformAccount>();
			Dictionary<string, Platforms.Achievement> achievements = new Dictionary<string, Platforms.Achievement>();
			// We're populating it with default achievements, but are overwriting the data when we get a response from the PlayFab servers
			foreach(GuildQuestAchievements achievement in Enum.GetValues(typeof(GuildQuestAchievements)))
			{
				string achievementKey = achievement.ToString();
				achievements.Add(achievementKey, new Platforms.Achievement(null, null));
			}

			// Registering the controller makes it available to other code through the container
			// before any stats response arrives.
			achievementController = new AchievementController(platformAccount, achievements);
			DIFramework.AppContext.Container.RegisterInstance<AchievementController>(achievementController);
			achievementController.PlayerStatsUpdated += OnPlayerStatsUpdated;
		}

		private void OnPlayerStatsUpdated()
		{
			// Flags are synced before ForceCheckAchievements runs, so already achieved entries are
			// skipped and only new progress is dispatched.
			for(int i = 0; i < dispatchers.Count; i++)
			{
				for(int j = 0; j < dispatchers[i].AchievementModels.Count; j++)
				{
					string achievementKey = dispatchers[i].AchievementModels[j].achievement.ToString();
					if(achievementController.AchievementList.ContainsKey(achievementKey)){
						dispatchers[i].AchievementModels[j].completed = achievementController.AchievementList[achievementKey].Achieved;
					}
					else
					{
						// A model whose key is missing online keeps its current completed flag;
						// only an error is logged.
						UnityEngine.Debug.LogError("Achievement: " + achievementKey + " exists in game but not in online achievement system");
					}
				}
				dispatchers[i].ForceCheckAchievements();
			}
		}

		/// <summary>
		/// Dispatchers registered after a stats update are not synced until the next
		/// PlayerStatsUpdated.
		/// </summary>
		public void RegisterAchievementDispatcher(GuildQuestAchievementDispatcherBase dispatcher)
		{
			dispatchers.Add(dispatcher);
			dispatcher.DispatchUpdate += OnAchievementUpdate;
		}

		private void OnAchievementUpdate(GuildQuestAchievementModel achievement)
		{
			// The enum name is the key, matching the keys seeded in the constructor.
			achievementController.AddAchievementItemToQueue(achievement.achievement.ToString(), achievement.indicateValue, achievement.maxValue);
		}
	}
}
