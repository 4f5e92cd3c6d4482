/*
 * Pays out a finished quest on one node. Gold and XP are each built from the node's buffed base, a
 * guildian bonus, a guildian ability multiplier and the zone multiplier, then added to the player
 * and to the zone's earnings. Outside offline catch-up, or always in event zones, it may also
 * grant a loot chest. For boss quests it updates the zone's boss mask and saves. The two ref
 * arguments receive the ability multipliers minus one.
 */
using DIFramework;
using Inventory.Guildians;
using Notifications;
using UnityEngine;
using Player;
using UI.Commands;
using World.Zones;
using Sounds;
using World.Zones.Guildians;
using World.Zones.Guildhalls;
using World.Zones.Quests;
using SaveGame;

namespace World.Commands
{
	public static class GrantQuestRewardSCMD
	{
		public static void Execute(QuestNodeController questNodeController, ref int nodeFinalGoldMultiplier, ref int nodeFinalXPMultiplier)
		{
			//gold first
			QuestModel questModel = questNodeController.QuestNodeModel.CurrentQuestModel;

			PlayerModel playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();

			WorldModel worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();

			ZoneModel zoneModel = worldModel.GetZoneModelByID(questNodeController.QuestNodeModel.ParentZoneID);

			double baseGoldReward = questNodeController.GoldBuffsQueryResult.BaseAndBuffsTotal;

			//can have gilding bonus
			double guildianGoldBonus = questNodeController.GuildianCollection.GetTotalBonusGold(baseGoldReward);
			
			//guildian ability bonus multiplier
			double nodeOutputGoldMultiplier = questNodeController.GuildianCollection.GetNodeOutputMultiplierFromAbility(GuildianType.Thief, GuildianAbilityType.MultFinalNodeGold);
			// The caller gets the extra part of the multiplier, truncated: 3.0 gives 2, 2.5 gives
			// 1 and 1.0 gives 0.
			nodeFinalGoldMultiplier = (int)nodeOutputGoldMultiplier - 1;

            //zone gold multiplier
            double goldReward = (baseGoldReward + guildianGoldBonus) * nodeOutputGoldMultiplier * zoneModel.BuffedGoldMultiplier;

			//update db
			playerModel.InventoryModel.GoldCurrencyAmount += goldReward;

			questNodeController.ShowCompletionCelebration();

            if (questNodeController.QuestNodeZoneView != null)
            {
				// The celebration always runs, but the coin sound only plays when the node has a
				// zone view.
				SoundController.PlaySoundClip("Coin Earned");
            }
            
			//then, xp
			double baseXPReward = questNodeController.XpBuffsQueryResult.BaseAndBuffsTotal;

			//can have gilding bonus
			double guildianXPBonus = questNodeController.GuildianCollection.GetTotalBonusXP(baseXPReward);

			//guildian ability bonus multiplier
			double nodeOutputXPMultiplier = questNodeController.GuildianCollection.GetNodeOutputMultiplierFromAbility(GuildianType.Bard, GuildianAbilityType.MultFinalNodeXP);
			nodeFinalXPMultiplier = (int)nodeOutputXPMultiplier - 1;

            //zone xp multiplier
            double xpReward = (baseXPReward + guildianXPBonus) * nodeOutputXPMultiplier * zoneModel.BuffedXpMultiplier;
			playerModel.PlayerLevelModel.AddExperience(xpReward);


			//////////////////////// FLUENT ZONE OPTION ////////////////////////
			WorldController worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
			ZoneController zoneController = worldController.GetZoneControllerByID(questNodeController.QuestNodeModel.ParentZoneID);
			zoneController.ZoneModel.AddToZoneEarning(goldReward, xpReward);

			//use catch-up action if we're offline...
			if (!worldController.WorldModel.IsApplyingOfflineProgress || zoneController.ZoneModel.IsEventZone)
			{
				bool attemptToGrantChest = false;
				// A value of exactly 1 grants a chest every time. Other positive values are
				// compared with a roll from 0 to 100 as percentages, so 25 passes about a quarter
				// of the time. A value of 0 or less never rolls.
				if (questModel.LootDropPercentage == 1)
				{
					attemptToGrantChest = true;
				}
				else if (questModel.LootDropPercentage > 0)
				{
					float randomChance = Random.Range(0, 100f);
					if (randomChance <= questModel.LootDropPercentage)
					{
						attemptToGrantChest = true;
					}
				}

				if (attemptToGrantChest)
				{
					AppContext.Container.GetRegisteredInstance<BossChestRewardController>().GrantChestFromBoss(questNodeController);
				}

				if (questModel.QuestType == QuestType.Boss)
				{
					zoneController.UpdatePrestigeDifficultyBossMask(questNodeController.QuestNodeModel.ZoneBasedIndex);
					// Each boss clear triggers a save at once.
					AppContext.Container.GetRegisteredInstance<SaveGameController>().SaveGame();
				}
			}
			//////////////////////// FLUENT ZONE OPTION ////////////////////////
		}
	}
}
