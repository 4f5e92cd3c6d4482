/*
 * Completes level-reached achievements when the player's level changes. The constructor subscribes
 * to the player level model, and each update checks every uncompleted LevelReached model against
 * the new level. ForceCheckAchievements runs the same check with the current level.
 */
using System;
using Player;
using DIFramework;
namespace GuildQuestAchievements.Dispatchers
{
	public class PlayerLevelAchievementDispatcher : GuildQuestAchievementDispatcherBase
	{
		public override string DataResourceSubFolder { get{ return "Level/"; } }
		public PlayerLevelAchievementDispatcher()
		{
			PlayerLevelModel playerLevelModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().PlayerLevelModel;
			playerLevelModel.LevelUpdated += PlayerLevelUpdated;
		}

		private void PlayerLevelUpdated(double newLevel)
		{
			// The incoming level is raised by one before any comparison, so an update carrying 4
			// is checked against indicateValue and maxValue as 5.
			newLevel++;

			for(int i = 0; i < AchievementModels.Count; i++)
			{
				if(!AchievementModels[i].completed && AchievementModels[i].AchievementActionType == AchievementActionType.LevelReached)
				{
					// A non-zero indicateValue that equals the level only dispatches progress and
					// leaves the model open. Once maxValue is reached, the model is stamped with
					// the level, dispatched and marked completed.
					if(AchievementModels[i].indicateValue != 0 && AchievementModels[i].indicateValue == newLevel)
					{
						dispatchUpdate(AchievementModels[i]);
					}
					else if(AchievementModels[i].maxValue <= newLevel)
					{
						AchievementModels[i].indicateValue = (uint)newLevel;
						dispatchUpdate(AchievementModels[i]);
						AchievementModels[i].completed = true;
					}
				}
			}
		}

		public override void ForceCheckAchievements ()
		{
			PlayerLevelUpdated(AppContext.Container.GetRegisteredInstance<PlayerModel>().PlayerLevelModel.Level);
		}
	}
}
