using DIFramework;
using Inventory.Buffs;
using Inventory.Guildians;
using Player;
using System;
using TurnBased;
using UI.Commands;
using UnityEngine;
using Utils;
using World.Commands;
using World.Zones.Guildians;
using World.Zones.Quests.QuestAbilities;

namespace World.Zones.Quests
{
	/// <summary>
	/// Drives one quest node from model events and zone turns. The view, quest model and listener
	/// registration can each be absent on their own, so most paths check the cached null flags
	/// before touching them.
	/// </summary>
	public class QuestNodeController : IGuildianDestinationProvider, ITurnListener
	{
		public event Action<QuestNodeController, GuildianZoneController[], int, bool> QuestCompleted;


		private QuestNodeZoneView questNodeZoneView;
		public QuestNodeModel QuestNodeModel;
		public BuffQueryResult GoldBuffsQueryResult;
		public BuffQueryResult XpBuffsQueryResult;
		/// <summary>
		/// Cached null flags mirror questNodeZoneView and currentQuestModelQuickReference. They
		/// must be updated in the same place the fields change, or the guards below will read stale
		/// state.
		/// </summary>
		private bool isQuestNodeZoneViewNull = true;
		private QuestModel currentQuestModelQuickReference;
		public bool IsQuestModelNull = true;
		private bool isProcessingTurns;
		public GuildianCollection GuildianCollection;
		private TurnDispatcher zoneTurnDispatcher;
		private PlayerModel playerModel;
		private BuffQueryController buffQueryController;
		private WorldModel worldModel;
		private ActiveItemBuffsCollection playerActiveBuffs;
		public QuestAbilitiesTurnController QuestAbilitiesTurnController;
		private int previousQuestRechargeTurnsElapsed;
		private QuestEnemyController questEnemyController;
		private bool isParentEventZone;
		private int healedAllOnDeathCount;
		private int attackOnDeathAppliedCount;
		private int criticalAttackAppliedCount;
		private int enemyCountDMGAppliedCount;
		private int allDamageDeflectedCount;
		private int finalNodeGoldMultipliedCount;
		private int finalNodeXPMultipliedCount;
		private int radarAppliedCount;

		public QuestNodeController(QuestNodeModel questNodeModel, TurnDispatcher zoneTurnDispatcher, bool isParentEventZone)
		{
			// Hook to data changes in the data model layer
			QuestNodeModel = questNodeModel;
			QuestNodeModel.QuestDestroyed += onQuestDestroyed;
			QuestNodeModel.QuestAdded += onQuestAdded;
			QuestNodeModel.QuestLevelChanged += onQuestLevelChanged;
			QuestNodeModel.QuestNodeUnlocked += onQuestNodeUnlocked;
			this.zoneTurnDispatcher = zoneTurnDispatcher;
			this.isParentEventZone = isParentEventZone;
			this.playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			this.buffQueryController = AppContext.Container.GetRegisteredInstance<BuffQueryController>();
			this.worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
			this.playerActiveBuffs = AppContext.Container.GetRegisteredInstance<PlayerModel>().ActiveItemBuffsCollection;


			playerActiveBuffs.BuffApplied += onPlayerBuffsAddedOrRemoved;
			playerActiveBuffs.BuffRemoved += onPlayerBuffsAddedOrRemoved;
			questEnemyController = new QuestEnemyController();
			GuildianCollection = new GuildianCollection();
			// -1 means "no recharge to carry over". Any other value is the recharge turn count
			// saved from a destroyed quest, to be restored onto the next quest added here.
			previousQuestRechargeTurnsElapsed = -1;
			QuestAbilitiesTurnController = new QuestAbilitiesTurnController(zoneTurnDispatcher);
			// A model that already holds a quest raises no QuestAdded event, so this runs the same
			// setup by hand.
			if (this.QuestNodeModel.CurrentQuestModel != null)
			{
				onQuestAdded(this.QuestNodeModel);
			}
		}

		#region Quest Zone View

		public QuestNodeZoneView QuestNodeZoneView
		{
			get
			{
				return questNodeZoneView;
			}
			set
			{
				// Assigning the same view again returns early, so the Clicked handler is never
				// subscribed twice.
				if (value == questNodeZoneView)
				{
					return;
				}

				if (value == null)
				{
					isQuestNodeZoneViewNull = true;
					// Unsubscribes from the old view before the field is overwritten. Setting null
					// when no view was ever set would dereference a null field here.
					questNodeZoneView.QuestNodeUIButton.Clicked -= onQuestNodeUIButtonClicked;
				}
				else
				{
					isQuestNodeZoneViewNull = false;
					value.QuestNodeUIButton.Clicked += onQuestNodeUIButtonClicked;
				}

				questNodeZoneView = value;

				showAndUpdateDataView();
				updateAndShowQuestMesh();
				updateEditorGizmos();
				updateEnemyControllerQuestModel();
			}
		}

		#endregion Quest Zone View


		// Called from the model, this gives us a backup method of tracking the existence of a QuestModel on the given parent quest node.
		// Use-case would be that you destroy a Quest in the Zone page (so QuestNodeZoneView might be null), but it'd still remain in the MapCollections
		// This could also work in scenarios where no QuestNodeZoneView exists at all so that is why I'm using a lot of null checks in this system
		private void onQuestAdded(QuestNodeModel questNodeModel)
		{
			currentQuestModelQuickReference = questNodeModel.CurrentQuestModel;
			IsQuestModelNull = false;

			// Carries recharge over from a quest destroyed mid-recharge. For example, if the old
			// quest had 3 recharge turns elapsed, the new one starts recharging at 3.
			if (previousQuestRechargeTurnsElapsed != -1)
			{
				currentQuestModelQuickReference.SetRechargeTurnsElapsed(previousQuestRechargeTurnsElapsed);
				currentQuestModelQuickReference.IsRecharging = true;//No easy way to know when a quest stops recharging, so I assume its non-null here
				previousQuestRechargeTurnsElapsed = -1; // Reset
			}

			// Listening starts for every added quest, but turns only do work once
			// isProcessingTurns is set, either here for a recharging quest or by the first
			// registered guildian.
			zoneTurnDispatcher.AddListener(this);

			if (currentQuestModelQuickReference.IsRecharging)
			{
				isProcessingTurns = true;
			}

			recalculateBuffBonuses();

			showAndUpdateDataView();
			updateAndShowQuestMesh();
			updateEditorGizmos();

			updateEnemyControllerQuestModel();
			QuestAbilitiesTurnController.UpdateQuestAbilityControllers(currentQuestModelQuickReference, GuildianCollection);
		}

		private void updateEnemyControllerQuestModel()
		{
			// Enemies exist only while both a view (for a world position) and a quest exist;
			// otherwise they are cleared.
			if ((questNodeZoneView != null) && !IsQuestModelNull)
			{
				questEnemyController.SetQuestModel(currentQuestModelQuickReference, questNodeZoneView.GetWorldPosition());
				if (!currentQuestModelQuickReference.IsRecharging)
				{
					questEnemyController.SpawnAll();
				}
			}
			else
			{
				questEnemyController.Clear();
			}
		}

		private void onQuestLevelChanged(QuestNodeModel questNodeModel, int newLevel)
		{
			recalculateBuffBonuses();
			showAndUpdateDataView();
			updateAndShowQuestMesh();
		}

		private void onQuestNodeUnlocked()
		{
			updateAndShowQuestMesh();
		}

		private void onPlayerBuffsAddedOrRemoved(BuffModel buffModel)
		{
			if (IsQuestModelNull)
			{
				return;
			}

			recalculateBuffBonuses();
			showAndUpdateDataView();
		}

		private void recalculateBuffBonuses()
		{
			if (IsQuestModelNull)
			{
				// Callers must set the quest first, since the query reads its type, currency
				// output and experience.
				throw new System.Exception("QuestNodeModel.CurrentQuestModel must be defined before calculating buff bonuses.");
			}

			// Recalculate bonuses
			QuestType questType = currentQuestModelQuickReference.QuestType;

			// Quest Gold Buffs
			BuffsQuery goldQuery = new BuffsQuery(QuestNodeModel.ParentZoneID);
			// Gold bonus sums buffs for all quest types, for this quest's type, and for this
			// node's index within the zone. The same three conditions are used for XP below.
			goldQuery.AddCondition(BuffTargetType.QuestType, BuffEffectType.GoldCurrency, QuestType.All);
			goldQuery.AddCondition(BuffTargetType.QuestType, BuffEffectType.GoldCurrency, questType);
			goldQuery.AddCondition(BuffTargetType.Node, BuffEffectType.GoldCurrency, new Unlocks.ConditionSubType(QuestNodeModel.ZoneBasedIndex.ToString()));

			GoldBuffsQueryResult = buffQueryController.GetBonusAmountFromAllBuffs(currentQuestModelQuickReference.CurrencyOutput, goldQuery);

			// Quest XP Buffs
			BuffsQuery xpQuery = new BuffsQuery(QuestNodeModel.ParentZoneID);
			xpQuery.AddCondition(BuffTargetType.QuestType, BuffEffectType.Experience, QuestType.All);
			xpQuery.AddCondition(BuffTargetType.QuestType, BuffEffectType.Experience, questType);
			xpQuery.AddCondition(BuffTargetType.Node, BuffEffectType.Experience, new Unlocks.ConditionSubType(QuestNodeModel.ZoneBasedIndex.ToString()));

			XpBuffsQueryResult = buffQueryController.GetBonusAmountFromAllBuffs(currentQuestModelQuickReference.ExperienceGained, xpQuery);
		}

		private void updateEditorGizmos()
		{
		}

		/// <summary>
		/// Called when no QuestModel exists on the QuestNodeModel
		/// </summary>
		/// <param name="previousQuestModel"></param>
		private void onQuestDestroyed(QuestModel previousQuestModel)
		{
			currentQuestModelQuickReference = null;
			IsQuestModelNull = true;

			if (isQuestNodeZoneViewNull == false)
			{
				questNodeZoneView.QuestNodeDataView.gameObject.SetActive(false);
				updateAndShowQuestMesh();
			}

			updateEnemyControllerQuestModel();

			// Listeners are told with questDestroyed = true, which skips rewards. Completion reads
			// CurrentQuestModel, so it must still be valid to read at this point.
			dispatchCompletion(true);
			isProcessingTurns = false;
			zoneTurnDispatcher.RemoveListener(this);

			// Saves elapsed recharge only if the old quest was mid-recharge; otherwise the value
			// is reset to -1.
			previousQuestRechargeTurnsElapsed = previousQuestModel != null && previousQuestModel.IsRecharging ? previousQuestModel.GetRechargeTurnsElapsed() : -1;

			// Reset prestige multiplier used in prestige boosts
			if (previousQuestModel != null)
			{
				// The level goes back to 0 on the removed quest, so its prestige multipliers do
				// not carry into later use.
				previousQuestModel.SetLevelAndPrestigeMultipliersSet(newLevel: 0, QuestNodeModel.ZonePrestigeMultipliersSet);
			}

			QuestAbilitiesTurnController.UpdateQuestAbilityControllers(currentQuestModelQuickReference, GuildianCollection);
		}

		private void showAndUpdateDataView()
		{
			if (!isQuestNodeZoneViewNull && !IsQuestModelNull)
			{
				QuestNodeDataView questNodeDataView = questNodeZoneView.QuestNodeDataView;
				QuestModel questModel = currentQuestModelQuickReference;

				questNodeDataView.SetQuestIndex(QuestNodeModel.ZoneBasedIndex);
				questNodeDataView.SetQuestType(questModel.QuestType);
				questNodeDataView.SetLevel(questModel.Level, questModel.MaxLevel);
				questNodeDataView.SetCardGoldMultiplier((int)GoldBuffsQueryResult.Multiplier);
				questNodeDataView.SetCardXpMultiplier((int)XpBuffsQueryResult.Multiplier);

				if (questModel.IsRecharging)
				{
					questNodeDataView.SetNormalizedRecharge(questModel.GetCurrentNormalizedRecharge(), questModel.GetRemainingRechargeTurns(), zoneTurnDispatcher.TurnDelaySec);
					questNodeDataView.SetRecharging();
				}
				else
				{
					questNodeDataView.SetNormalizedProgress(questModel.GetNormalizedProgress());
					questNodeDataView.SetProgressing();
				}

				questNodeDataView.gameObject.SetActive(true);
			}
		}

		private void updateAndShowQuestMesh()
		{
			if (!isQuestNodeZoneViewNull)
			{
				SetQuestNodeMeshAndParticlesSCMD.Execute(questNodeZoneView, QuestNodeModel);
			}
		}

		public void ShowCompletionCelebration()
		{
			if (questNodeZoneView != null)
			{
				questNodeZoneView.EmitCompletionParticles();
			}
		}

		public Vector3 GetGuildianDestination()
		{
			// With no view, the destination is the quest's local random offset from the world
			// origin.
			Vector3 destination = isQuestNodeZoneViewNull ? Vector3.zero : questNodeZoneView.GetWorldPosition();

			if (IsQuestModelNull == false)
			{
				destination += currentQuestModelQuickReference.GetRandomGuildianDestinationLocal();
			}

			return destination;
		}

		public bool RegisterGuildianController(GuildianZoneController guildianZoneController)
		{
			if (IsQuestModelNull)
			{
				throw new System.Exception("Can't register guildians when QuestModel is null.");
			}

			// Refuses guildians when a recharging quest skips on recharge, or for non-event boss
			// quests during offline progress. A false return means the guildian was not added.
			if ((currentQuestModelQuickReference.IsRecharging && currentQuestModelQuickReference.SkipOnRecharge)
				|| (worldModel.IsApplyingOfflineProgress && currentQuestModelQuickReference.QuestType == QuestType.Boss && isParentEventZone == false))
			{
				return false;
			}

			Vector3 questNodeGuildianRegisterPosition = (questNodeZoneView != null) ? questNodeZoneView.GetWorldPosition() : Vector3.zero;

			if (currentQuestModelQuickReference.IsRecharging)
			{
				guildianZoneController.Idle(questNodeGuildianRegisterPosition);
			}
			else if (isQuestNodeZoneViewNull == false)
			{
				// Play guildian engage particles
				GuildianCollection.PlayGuildianProgressAnimation(guildianZoneController, questNodeGuildianRegisterPosition, currentQuestModelQuickReference.QuestType);
			}

			GuildianCollection.Add(guildianZoneController);
			// Start processing turns if this is the kick-off/starter guildian for a quest node
			if (!isProcessingTurns && GuildianCollection.NumGuildiansRegistered == 1 && !currentQuestModelQuickReference.IsRecharging)
			{
				isProcessingTurns = true;
			}

			return true;
		}

		#region ITurnListener

		/// <summary>
		/// This assumes a quest is present, and the listener is removed when the quest is
		/// destroyed. Special quests progress every turn whether or not turns are being processed.
		/// </summary>
		public void onNextTurnStarted()
		{
			QuestAbilitiesTurnController.DoPreAbilities(questNodeZoneView);
			if (currentQuestModelQuickReference.QuestType == QuestType.Special)
			{
				doSpecialProgress();
			}
			else if (isProcessingTurns)
			{
				if (currentQuestModelQuickReference.IsRecharging)
				{
					doRechargeTurn();
				}
				else
				{
					doProgressTurn();
				}
			}
			QuestAbilitiesTurnController.DoPostAbilities(questNodeZoneView);
		}

		// For recharging
		private void doRechargeTurn()
		{
			bool isCompleteRecharge = currentQuestModelQuickReference.IncrementRechargeTurn();

			if (isQuestNodeZoneViewNull == false)
			{
				questNodeZoneView.QuestNodeDataView.SetNormalizedRecharge(currentQuestModelQuickReference.GetCurrentNormalizedRecharge(),
					currentQuestModelQuickReference.GetRemainingRechargeTurns(), zoneTurnDispatcher.TurnDelaySec);
			}

			if (isCompleteRecharge) // Recharging just ended
			{
				// With no guildians waiting, turns stop until one registers again.
				if (GuildianCollection.NumGuildiansRegistered == 0)
				{
					isProcessingTurns = false;
				}
				else
				{
					// Show progress particles on guildians
					Vector3 questNodeGuildianRegisterPosition = (questNodeZoneView != null) ? questNodeZoneView.GetWorldPosition() : Vector3.zero;
					QuestType questType = currentQuestModelQuickReference.QuestType;

					if (isQuestNodeZoneViewNull == false)
					{
						// Play guildian engage particles
						GuildianCollection.PlayGuildianProgressAnimOnAll(questNodeGuildianRegisterPosition, questType);
					}
				}

				if (isQuestNodeZoneViewNull == false)
				{
					showAndUpdateDataView();
					questEnemyController.SpawnAll();
				}
			}
		}

		private void doProgressTurn()
		{
			// Per-turn ability counters are reset here and then increased by ref calls, so the
			// effects played at the end reflect only this turn.
			healedAllOnDeathCount = 0;
			attackOnDeathAppliedCount = 0;
			criticalAttackAppliedCount = 0;
			enemyCountDMGAppliedCount = 0;
			allDamageDeflectedCount = 0;
			finalNodeGoldMultipliedCount = 0;
			finalNodeXPMultipliedCount = 0;
			radarAppliedCount = 0;
			double effect = currentQuestModelQuickReference.EffectAmount;
			double totalExploreAll = GuildianCollection.GetTotalExploreAll();
			double totalHealAll = GuildianCollection.GetTotalHealAll();
			// Deflecting all damage replaces summed defense. The deflect counter rises at most
			// once per turn, however many guildians hold the ability.
			double totalDefendAll = 0d;
			// isAllDamageDeflected should proc if there's at least one of these abilities, but only count the effect once
			bool isAllDamageDeflected = false;

			if (currentQuestModelQuickReference.QuestType == QuestType.Battle || currentQuestModelQuickReference.QuestType == QuestType.Boss)
			{
				isAllDamageDeflected = GuildianCollection.IsAllDamageDeflected();
				if (isAllDamageDeflected == false)
				{
					totalDefendAll = GuildianCollection.GetTotalDefendAll();
				}
				else
				{
					allDamageDeflectedCount++;
				}
			}

			playBattleSounds();

			bool progressApplied = false;

			// Guildian progress and rewards
			for (int i = 0; i < GuildianCollection.NumGuildiansRegistered; i++)
			{
				GuildianZoneController guildianController = GuildianCollection.Get(i);

				if (guildianController == null)
				{
					// This is not supposed to happen, but it did happen. Possibly when a character is destroyed AND one of his ascended abilities is granting gold/xp on quest completion.
					continue;
				}
				//if quest has completed but not despawned from quest yet, despawn it
				if (guildianController.IsDespawned)
				{
					// KillAtIndex does not step the loop index back, so whether the next guildian
					// is skipped depends on what KillAtIndex does to the collection.
					GuildianCollection.KillAtIndex(i);
				}
				else
				{
					GuildianZoneModel guildianZoneModel = guildianController.GuildianZoneModel;

					QuestTypeData.QuestTypeDataBase questTypeData = currentQuestModelQuickReference.QuestTypeData;

					guildianController.ApplyHealing(totalHealAll);

					// Default Progress
					double progress = questTypeData.GetProgressFromGuildian(guildianZoneModel, ref criticalAttackAppliedCount, ref radarAppliedCount);

					// Additional Progress
					if (currentQuestModelQuickReference.QuestType == QuestType.Explore)
					{
						progress += totalExploreAll;
					}
					else if (guildianZoneModel.GuildianItemModel.GuildianType == GuildianType.Mage)
					{
						// The mage damage multiplier scales with the number of living enemies, and
						// counts as an applied ability only when it is above 1.
						double enemyCountDMGMultiplier = GuildianCollection.GetEnemyCountDamageMultiplier(
							guildianController, QuestEnemyController.GetNumAliveEnemies(currentQuestModelQuickReference));
						if (enemyCountDMGMultiplier > 1)
						{
							progress *= enemyCountDMGMultiplier;
							enemyCountDMGAppliedCount++;
						}
					}

					//apply quest ability
					bool shouldDespawn = QuestAbilitiesTurnController.DoDuringAbilty(questNodeZoneView, guildianController);

					// Only apply quest progress and rewards if the quest ability didn't cause us to despawn
					if (shouldDespawn == false)
					{
						// Apply Progress
						progressApplied = currentQuestModelQuickReference.ApplyProgress(progress);
						// Apply boss progress, handle death, and check for despawning, then apply any rewards
						shouldDespawn = questTypeData.ApplyEffectToGuildian(effect, totalDefendAll, isAllDamageDeflected, guildianController, playerModel.PlayerLevelModel.Level);
					}

					// Check if this guildian died
					if (shouldDespawn)
					{
						// Ascended abilities (quest only). Don't need to explicitly check for being a quest ability (only works on death) because its not added to the collection otherwise.
						// Don't nec care about deflected heals for ascended abilities, so don't do anything with result. Quest will attempt to despawn a 2nd time if this kills the quest.
						if (GuildianCollection.ApplyHealAllOnDeath(guildianController))
						{
							healedAllOnDeathCount++;
						}
						// Attack-on-death adds the guildian's progress only if the quest has not
						// already finished this turn.
						if (!progressApplied
							&& GuildianCollection.IsApplyingAttackOnDeath(guildianController))
						{
							attackOnDeathAppliedCount++;
							progressApplied = currentQuestModelQuickReference.ApplyProgress(progress);
						}

						// NOTE: THIS COULD SKIP A CHARACTER IF MORE THAN ONE ARE ABOUT TO DIE SIMULTANEOUSLY
						guildianController.ForceDespawn();
						GuildianCollection.KillAtIndex(i);
					}
				}

				// We killed all guildians, OR the quest ended and despawned them already
				bool areAllGuildiansDead = GuildianCollection.AllGuildiansDead;
				// Once every guildian is gone, turns stop unless the quest finished. A finished
				// quest moves on to recharge, which keeps processing.
				if (areAllGuildiansDead)
				{
					GuildianCollection.RemoveAll();
					// Stop processing turns if quest never finished
					if (!progressApplied)
					{
						isProcessingTurns = false;
					}
				}

				// Trigger recharge/dispatch player reward
				if (progressApplied)
				{
					// Activate the recharge BEFORE telling everyone that the quest is completed (dispatchCompletion invokes listeners)
					// This gives dependency systems like the Quest Materials System the chance to reset progress for next use
					currentQuestModelQuickReference.IsRecharging = true;

					// Finishes the quest
					dispatchCompletion(false);
					showAndUpdateDataView();
				}

				// Leave this loop if any of the previous groups knocked out the quest in this particular loop iteration.
				if (progressApplied || areAllGuildiansDead)
				{
					// Completion or a wipe ends the turn for the remaining guildians.
					break;
				}
			}

			if (isQuestNodeZoneViewNull == false)
			{
				// Update progress data
				float normalizedProgress = currentQuestModelQuickReference.GetNormalizedProgress();
				questNodeZoneView.QuestNodeDataView.SetNormalizedProgress(normalizedProgress);

				//fight colosseum accumulation of enemies
				questEnemyController.KillFromNormalizedProgress(normalizedProgress);
				if (!progressApplied)
				{
					if (GuildianCollection.AllGuildiansDead)
					{
						questEnemyController.IdleAll();
					}
					else
					{
						questEnemyController.AttackAll();
					}
				}

				playAscendedAbilityEffects();
			}
		}

		private void playAscendedAbilityEffects()
		{
			if (healedAllOnDeathCount > 0)
			{
				questNodeZoneView.PlayAbilityEffect(GuildianAbilityType.HealAllToFullOnDeath, healedAllOnDeathCount);
			}
			if (attackOnDeathAppliedCount > 0)
			{
				questNodeZoneView.PlayAbilityEffect(GuildianAbilityType.AttackOnDeath, attackOnDeathAppliedCount);
			}
			if (criticalAttackAppliedCount > 0)
			{
				questNodeZoneView.PlayAbilityEffect(GuildianAbilityType.CriticalAttack, criticalAttackAppliedCount);
			}
			if (enemyCountDMGAppliedCount > 0)
			{
				questNodeZoneView.PlayAbilityEffect(GuildianAbilityType.EnemyCountDamageMult, enemyCountDMGAppliedCount);
			}
			if (allDamageDeflectedCount > 0)
			{
				questNodeZoneView.PlayAbilityEffect(GuildianAbilityType.DeflectAllDamage, allDamageDeflectedCount);
			}
			if (finalNodeGoldMultipliedCount > 0)
			{
				questNodeZoneView.PlayAbilityEffect(GuildianAbilityType.MultFinalNodeGold, finalNodeGoldMultipliedCount);
			}
			if (finalNodeXPMultipliedCount > 0)
			{
				questNodeZoneView.PlayAbilityEffect(GuildianAbilityType.MultFinalNodeXP, finalNodeXPMultipliedCount);
			}
			if (radarAppliedCount > 0)
			{
				questNodeZoneView.PlayAbilityEffect(GuildianAbilityType.Radar, radarAppliedCount);
			}
		}

		private void playBattleSounds()
		{
			if (isQuestNodeZoneViewNull)
			{
				return;
			}

			if (currentQuestModelQuickReference.QuestType == QuestType.Battle || currentQuestModelQuickReference.QuestType == QuestType.Boss)
			{
				float normalizedProgress = currentQuestModelQuickReference.GetNormalizedProgress();

				// Progress on these types seems to count down from 1, so 1 marks the first strike.
				// This is an exact float comparison.
				if (normalizedProgress == 1f)
				{
					// First strike
					Sounds.SoundController.PlaySoundClip("Battle Begins");
				}
			}
		}

		private void doSpecialProgress()
		{
			if (QuestAbilitiesTurnController.AreAllPreAbilitiesCompleted())
			{
				// Special quests finish once their pre-abilities are done, and dispatchCompletion
				// grants them no reward.
				dispatchCompletion(false);
			}
		}

		#endregion ITurnListener

		private void dispatchCompletion(bool questDestroyed)
		{
			// Notify game systems that the quest has been completed
			if (QuestCompleted != null)
			{
				// Listeners receive the guildian array together with a count, so only the first
				// count entries are meaningful.
				QuestCompleted.Invoke(this, GuildianCollection.GuildianZoneControllers, GuildianCollection.NumGuildiansRegistered, questDestroyed);
			}

			// Don't reward the player for destroying a quest
			// Don't reward the player for quests that have no type (quests that are only used as sources for quest abilities, i.e Alchemist)
			if (!questDestroyed && QuestNodeModel.CurrentQuestModel.QuestType != QuestType.Special)
			{
				// The reward command may increase the final-node multiplier counters, which are
				// read later by playAscendedAbilityEffects.
				GrantQuestRewardSCMD.Execute(this, ref finalNodeGoldMultipliedCount, ref finalNodeXPMultipliedCount);
			}
			// This step must also remove guildians who are recharging
			GuildianCollection.RemoveAll();
		}

		private void onQuestNodeUIButtonClicked()
		{
			new ShowQuestUICMD(this, questNodeZoneView).Execute();
		}
	}
}
