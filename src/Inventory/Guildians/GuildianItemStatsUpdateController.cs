/*
 * Keeps each owned guildian's buffed stats and ability amounts current. The constructor takes the
 * buff query controller and player model from the app container. It subscribes to player level
 * changes, buffs being applied or removed, and items being added, and each of these leads to
 * UpdateGuildianStats. That method feeds each leveled star-point stat into a buff query, stores
 * the result on the model, then refreshes the amount of every active ability.
 */
using UnityEngine;
using Player;
using Inventory.Buffs;
using System.Collections.Generic;
using Inventory.Guildians;
using Inventory.Cards.Guildians.Abilities;

namespace Inventory.Guildians
{
	public class GuildianItemStatsUpdateController {
		private BuffQueryController buffQueryController;
		private PlayerModel playerModel;

		public GuildianItemStatsUpdateController () {
			this.buffQueryController = DIFramework.AppContext.Container.GetRegisteredInstance<BuffQueryController>();
			this.playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>();
			this.playerModel.PlayerLevelModel.LevelUpdated += this.onPlayerLevelUpdated;
			this.playerModel.ActiveItemBuffsCollection.BuffApplied += this.onBuffsUpdated;
			this.playerModel.ActiveItemBuffsCollection.BuffRemoved += this.onBuffsUpdated;
			this.playerModel.InventoryModel.ItemAdded += this.onItemAdded;
		}

		private void onPlayerLevelUpdated (double newLevel) {
			this.UpdateBuffsForAllGuildianItemModels();
		}

		private void onBuffsUpdated (BuffModel buffModel) {
			this.UpdateBuffsForAllGuildianItemModels();
		}

		private void onItemAdded (ItemModel itemModel) {
			GuildianItemModel guildianItemModel = itemModel as GuildianItemModel;
			// Only an added guildian whose stack count is exactly one is refreshed here. A larger
			// stack waits for the next level or buff change.
			if (guildianItemModel != null && guildianItemModel.StackedCount == 1) {
				this.UpdateGuildianStats(guildianItemModel);
			}
		}

		public void UpdateBuffsForAllGuildianItemModels() {
			// A null list is tolerated and leaves every model untouched.
			List<ItemModel> guildianModels = this.playerModel.InventoryModel.GetAllItemsOfType<GuildianItemModel>();
			if (guildianModels != null) {
				for (int i = 0; i < guildianModels.Count; i++) {
					GuildianItemModel guildianItemModel = guildianModels[i] as GuildianItemModel;
					this.UpdateGuildianStats(guildianItemModel);
				}
			}
		}

		/// <summary>
		/// Each of the four stats gets its own query keyed by this guildian's type and that stat's
		/// effect type. The level- and star-point-scaled value serves as the base amount.
		/// </summary>
		public void UpdateGuildianStats (GuildianItemModel guildianItemModel) {
			BuffsQuery hitpointsBuffQuery = new BuffsQuery();
			hitpointsBuffQuery.AddCondition(BuffTargetType.GuildianType, BuffEffectType.MaxHitPoints, guildianItemModel.GuildianType);
			guildianItemModel.HitPointsBuffQueryResult = buffQueryController.GetBonusAmountFromAllBuffs(guildianItemModel.GetLeveledAndStarPointHitpoints(this.playerModel.PlayerLevelModel.Level), hitpointsBuffQuery);

			BuffsQuery attackBuffQuery = new BuffsQuery();
			attackBuffQuery.AddCondition(BuffTargetType.GuildianType, BuffEffectType.Attack, guildianItemModel.GuildianType);
			guildianItemModel.AttackBuffQueryResult = buffQueryController.GetBonusAmountFromAllBuffs(guildianItemModel.GetLeveledAndStarPointAttack(this.playerModel.PlayerLevelModel.Level), attackBuffQuery);

			BuffsQuery defenseBuffQuery = new BuffsQuery();
			defenseBuffQuery.AddCondition(BuffTargetType.GuildianType, BuffEffectType.Defense, guildianItemModel.GuildianType);
			guildianItemModel.DefenseBuffQueryResult = buffQueryController.GetBonusAmountFromAllBuffs(guildianItemModel.GetLeveledAndStarPointDefense(this.playerModel.PlayerLevelModel.Level), defenseBuffQuery);
			
			BuffsQuery exploreBuffQuery = new BuffsQuery();
			exploreBuffQuery.AddCondition(BuffTargetType.GuildianType, BuffEffectType.Explore, guildianItemModel.GuildianType);
			guildianItemModel.ExploreBuffQueryResult = buffQueryController.GetBonusAmountFromAllBuffs(guildianItemModel.GetLeveledAndStarPointExplore(this.playerModel.PlayerLevelModel.Level), exploreBuffQuery);

			// Abilities are refreshed after the stats. GetActiveAbilities returns only unlocked
			// abilities, so a locked second ability keeps whatever amount it last had.
			GuildianAbilityBase[] abilities = guildianItemModel.GetActiveAbilities();
			for (int i = 0; i < abilities.Length; i++) {
				this.updateAbility(guildianItemModel, abilities[i]);
			}
		}

		private void updateAbility (GuildianItemModel guildianItemModel, GuildianAbilityBase activeAbility) {
			// Abilities with the Default effect type have no buff to query, so they get only the
			// level-scaled amount. All others store the base plus all matching buffs.
			if (activeAbility.BuffEffectType != BuffEffectType.Default) {
				BuffsQuery attackBuffQuery = new BuffsQuery();
				attackBuffQuery.AddCondition(BuffTargetType.GuildianType, activeAbility.BuffEffectType, guildianItemModel.GuildianType);
				BuffQueryResult result = buffQueryController.GetBonusAmountFromAllBuffs(activeAbility.GetLeveledAmount(this.playerModel.PlayerLevelModel.Level), attackBuffQuery);
				activeAbility.BuffedAndLeveledAmount = result.BaseAndBuffsTotal;
			} else {
				activeAbility.BuffedAndLeveledAmount = activeAbility.GetLeveledAmount(this.playerModel.PlayerLevelModel.Level);
			}
		}
	}
}
