/*
 * Tracks zone progress for three achievement kinds: all quests built in a zone, all quests maxed,
 * and the whole zone maxed. The constructor hooks the quest nodes and guildhalls of every active
 * zone, and of each zone added later. Each event rescans the whole zone before completing matching
 * models. A maxed-quests event also chains into the zone-maxed check. ForceCheckAchievements
 * replays these checks from each zone's first quest node after completed flags are synced.
 */
using System;
using World;
using DIFramework;
using World.Zones;
using Prestige;
using World.Zones.Quests;

namespace GuildQuestAchievements.Dispatchers
{
	public class ZoneAchievementDispatcher : GuildQuestAchievementDispatcherBase
	{
		public override string DataResourceSubFolder { get{ return "Quests/"; } }
		private WorldModel worldModel;

		public ZoneAchievementDispatcher()
		{
			worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
			// Hooks zones added later and also the zones already active. Without the loop, zones
			// that exist when this dispatcher is built would never be watched.
			worldModel.ZoneModelAdded += ListenToZoneUpdates;
			for(int i = 0; i < worldModel.ActiveZoneModels.Count; i++)
			{
				ListenToZoneUpdates(worldModel.ActiveZoneModels[i]);
			}
		}

		private void ListenToZoneUpdates(ZoneModel zoneModel)
		{
			QuestNodeModel questNodeModel;

			for(int d = 0; d < zoneModel.AllQuestNodeModelsInZone.Count; d++)
			{
				questNodeModel = zoneModel.AllQuestNodeModelsInZone[d];
				questNodeModel.QuestLevelMaxed += OnQuestLevelMaxed;
				questNodeModel.QuestAdded += OnQuestBuilt;
			}

			for(int a = 0; a < zoneModel.CityModels.Length; a++)
			{
				for(int b = 0; b < zoneModel.CityModels[a].GuildhallModels.Length; b++)
				{
					// The lambda captures zoneModel. When any guildhall reaches max, the
					// zone-maxed check runs with checkQuests true, so quest levels are verified
					// too.
					zoneModel.CityModels[a].GuildhallModels[b].GuildhallMaxUpgraded += 
						() => {OnGuildhallMaxUpgraded(zoneModel.ID, zoneModel.PrestigeDifficultyType, true);};
				}
			}
		}

		private void OnQuestBuilt(QuestNodeModel questNodeModel)
		{
			// With no listeners, the node drops this handler and stops reporting builds.
			if(hasListeners())
			{
				string zoneID = questNodeModel.ParentZoneID;
				ZoneModel zoneModel = worldModel.GetZoneModelByID(zoneID);
				// Nothing is completed until every quest node in the zone has a current quest.
				for(int i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; i++)
				{
					if(zoneModel.AllQuestNodeModelsInZone[i].CurrentQuestModel == null)
					{
						return; // not all the node here are buuld yet
					}
				}

				for(int i = 0; i < AchievementModels.Count; i++)
				{
					if(!AchievementModels[i].completed && AchievementModels[i].AchievementActionType == AchievementActionType.AllQuestsBuilt &&
						AchievementModels[i].ZoneID == zoneID)
					{
						// Only the node that raised this event is unsubscribed; the other nodes in
						// the zone stay hooked.
						questNodeModel.QuestAdded -= OnQuestBuilt;
						dispatchUpdate(AchievementModels[i]);
						AchievementModels[i].completed = true;
						return;
					}
				}
			}
			else
			{
				questNodeModel.QuestAdded -= OnQuestBuilt;
			}
		}

		private void OnQuestLevelMaxed(QuestNodeModel questNodeModel)
		{
			if(hasListeners())
			{
				string zoneID = questNodeModel.ParentZoneID;
				PrestigeDifficultyType prestigeDifficultyType = worldModel.GetZoneModelByID(zoneID).PrestigeDifficultyType;
				if(AllQuestsInZoneMaxLevel(zoneID))
				{
					for(int i = 0; i < AchievementModels.Count; i++)
					{
						if(!AchievementModels[i].completed && AchievementModels[i].AchievementActionType == AchievementActionType.AllQuestsMaxed &&
							AchievementModels[i].ZoneID == zoneID)
						{
							questNodeModel.QuestLevelMaxed -= OnQuestLevelMaxed;
							dispatchUpdate(AchievementModels[i]);
							// Quests are already known to be maxed here, so the guildhall check
							// runs with checkQuests false.
							OnGuildhallMaxUpgraded(zoneID, prestigeDifficultyType, false);
							AchievementModels[i].completed = true;
							return;
						}
						else if(AchievementModels[i].completed && AchievementModels[i].AchievementActionType == AchievementActionType.AllQuestsMaxed &&
							AchievementModels[i].ZoneID == zoneID)
						{
							OnGuildhallMaxUpgraded(zoneID, prestigeDifficultyType, false);
						}
					}
				}
			}
			else
			{
				questNodeModel.QuestLevelMaxed -= OnQuestLevelMaxed;
			}
		}

		private void OnGuildhallMaxUpgraded(string zoneID, PrestigeDifficultyType prestigeDifficultyType, bool checkQuests)
		{
			ZoneModel zoneModel = worldModel.GetZoneModelByID(zoneID);
			if (hasListeners ()) 
			{
				// With checkQuests true, every quest must also be at max level. Every guildhall in
				// every city must be max-upgraded before any ZoneMaxed model can complete.
				if (!checkQuests || AllQuestsInZoneMaxLevel (zoneID)) 
				{
					for (int i = 0; i < zoneModel.CityModels.Length; i++) 
					{
						for (int j = 0; j < zoneModel.CityModels [i].GuildhallModels.Length; j++) 
						{
							if (!zoneModel.CityModels [i].GuildhallModels [j].IsMaxUpgraded ()) 
							{
								return; // not all the guildhalls are built yet
							}
						}
					}
					for (int i = 0; i < AchievementModels.Count; i++) 
					{
						if (!AchievementModels [i].completed && AchievementModels [i].AchievementActionType == AchievementActionType.ZoneMaxed &&
							   AchievementModels [i].ZoneID == zoneID && AchievementModels[i].Requrement <= (int)prestigeDifficultyType) 
						{
							dispatchUpdate (AchievementModels [i]);
							AchievementModels [i].completed = true;
						}
					}
				}
			}
		}

		private bool AllQuestsInZoneMaxLevel(string zoneID)
		{
			ZoneModel zoneModel = worldModel.GetZoneModelByID(zoneID);
			for (int i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; i++)
			{
				QuestNodeModel questNodeModel = zoneModel.AllQuestNodeModelsInZone[i];
				// A quest counts as maxed only at Level == MaxLevel - 1. With MaxLevel 10, Level 9
				// passes and Level 8 fails, as does a node with no quest.
				if(questNodeModel.CurrentQuestModel == null || questNodeModel.CurrentQuestModel.Level != questNodeModel.CurrentQuestModel.MaxLevel -1)
				{
					return false;
				}
			}

			return true;
		}

		public override void ForceCheckAchievements ()
		{
			for(int i = 0; i < worldModel.ActiveZoneModels.Count; i++)
			{
				ZoneModel zoneModel = worldModel.ActiveZoneModels[i];
				// Only the first quest node is inspected to decide which checks to replay.
				// OnQuestBuilt and AllQuestsInZoneMaxLevel then scan every node of the zone
				// themselves.
				QuestModel questModel = zoneModel.AllQuestNodeModelsInZone[0].CurrentQuestModel;
				if(questModel != null)
				{
					OnQuestBuilt(zoneModel.AllQuestNodeModelsInZone[0]);

					if(questModel.Level == questModel.MaxLevel-1)
					{
						OnQuestLevelMaxed(zoneModel.AllQuestNodeModelsInZone[0]);
						OnGuildhallMaxUpgraded(zoneModel.ID, zoneModel.PrestigeDifficultyType, true);
					}
				}
			}
		}
	}
}
