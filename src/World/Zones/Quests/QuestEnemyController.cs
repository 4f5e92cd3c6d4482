/*
 * Drives the enemy views shown at a quest node. SetQuestModel binds a quest and takes a pool
 * reference for its enemy type. SpawnAll grows the view list to the level's enemy count and
 * replays spawn animations, and IdleAll and AttackAll switch the animation of living enemies.
 * KillFromNormalizedProgress plays deaths from the end of the list as the quest's remaining
 * progress falls. Clear returns the views and the pool reference, and the cleared flag makes every
 * other call a no-op until a quest with an enemy model is set.
 */
using UnityEngine;
using World.Zones.Enemies;
using System.Collections.Generic;
using DIFramework;

namespace World.Zones.Quests {
    public class QuestEnemyController {

        EnemyZoneViewPoolCollection enemyZoneViewPoolCollection;
        EnemyZoneViewPool enemyZoneViewPool;

        float enemyDeltaPerLevel;
        QuestModel questModel;
        bool isAttacking;

        Vector3 nodeWorldPosition;

        List<EnemyZoneView> allEnemies = new List<EnemyZoneView>();
        /// <summary>
        /// Parallel to allEnemies by index; an entry turns false once its death has played.
        /// </summary>
        List<bool> allEnemiesAlive = new List<bool>();

        bool cleared = true;

        public QuestEnemyController () {
            enemyZoneViewPoolCollection = AppContext.Container.GetRegisteredInstance<EnemyZoneViewPoolCollection>();
        }

        public void SetQuestModel (QuestModel questModel, Vector3 nodeWorldPosition) {

            if (questModel == null) {
                return;
            }

            // A bound quest must be released with Clear before another can be set.
            if (!cleared) {
                throw new System.Exception("Must clear before setting QuestModel.");
            }

            // Quests without an enemy model leave the controller cleared, so all later calls are
            // ignored.
            if (questModel.EnemyZoneModel == null) {
                return;
            }

            this.questModel = questModel;
            this.nodeWorldPosition = nodeWorldPosition;
            cleared = false;

            // For example, 1 enemy at the minimum, 5 at the maximum and MaxLevel 200 give 4 / 199,
            // about 0.0201 extra enemies per level.
            enemyDeltaPerLevel = questModel.MaxLevel <= 1 ? 0 : (questModel.NumEnemiesAtMaxLevel - questModel.NumEnemiesAtMinLevel) / (questModel.MaxLevel - 1f);
            enemyZoneViewPool = enemyZoneViewPoolCollection.ReferencetPoolByEnemyID(questModel.EnemyZoneModel.EnemyID);
        }

        public void SpawnAll () {

            if (cleared) {
                return;
            }

            isAttacking = false;

            // With those values at level 100, this gives 1 + (int)2.01 = 3 enemies.
            int numEnemiesToSpawn = questModel.NumEnemiesAtMinLevel + (int)(questModel.Level * enemyDeltaPerLevel);
            // Only views beyond those already held are taken from the pool, so repeated calls
            // reuse views. A smaller count removes none.
            int numEnemiesToSpawnRemaining = numEnemiesToSpawn - allEnemies.Count;

            for (int i = 0; i < numEnemiesToSpawnRemaining; i++) {
                EnemyZoneView enemyZoneView = enemyZoneViewPool.Get();
                enemyZoneView.transform.position = nodeWorldPosition + questModel.GetRandomEnemySpawnPoint();

                allEnemies.Add(enemyZoneView);
                allEnemiesAlive.Add(true);
            }

            // Revives every held view, including those killed earlier.
            for (int i = 0; i < allEnemies.Count; i++) {
                allEnemies[i].EnemyAnimator.PlaySpawn();
                allEnemiesAlive[i] = true;
            }
        }

        public void IdleAll () {

            if (cleared) {
                return;
            }

            isAttacking = false;

            for (int i = 0; i < allEnemies.Count; i++) {
                if (allEnemiesAlive[i]) {
                    allEnemies[i].EnemyAnimator.PlayIdle(false);
                }
            }
        }

        public void AttackAll () {

            if (cleared) {
                return;
            }

            // Repeated calls don't restart the attack animation; SpawnAll and IdleAll reset this
            // flag.
            if (isAttacking) {
                return;
            }

            isAttacking = true;

            for (int i = 0; i < allEnemies.Count; i++) {
                if (allEnemiesAlive[i]) {
                    allEnemies[i].EnemyAnimator.PlayAttack();
                }
            }
        }

        public void KillFromNormalizedProgress (float normalizedProgress) {

            if (cleared) {
                return;
            }

			// backwards
			int numtoKill = (int)(allEnemies.Count * (1f - normalizedProgress));
            // The input is the remaining fraction. For example, 5 enemies with 0.4 remaining kill
            // (int)(5 × 0.6) = 3, so the loop visits indices 4, 3 and 2. Dead views stay dead
            // until SpawnAll.
            int numSpawnedMinusOne = allEnemies.Count - 1;
			for (int i = numSpawnedMinusOne; i > (numSpawnedMinusOne - numtoKill); i--) {
                if (allEnemiesAlive[i]) {
                    allEnemies[i].EnemyAnimator.PlayDeath();
                    allEnemiesAlive[i] = false;
                }
			}
        }


        public void Clear () {
            if (cleared) {
                return;
            }

			for (int i = 0; i < allEnemies.Count; i++) {
				// Views are freed before the pool reference is released below.
				enemyZoneViewPool.Free(allEnemies[i]);
			}

            allEnemies.Clear();
            allEnemiesAlive.Clear();

            enemyZoneViewPoolCollection.ReleasePoolReference(enemyZoneViewPool);
            enemyZoneViewPool = null;

            questModel = null;

            cleared = true;
        }

        /// <summary>
        /// Computes the living count from the model alone, without views. Unlike SetQuestModel, it
        /// uses a zero slope when the maximum enemy count is below the minimum. For example, 3
        /// spawned with 0.4 remaining kills (int)(3 × 0.6) = 1, leaving 2.
        /// </summary>
        public static int GetNumAliveEnemies (QuestModel questModel) {

            float enemyDeltaPerLevel = questModel.MaxLevel == 1 || questModel.NumEnemiesAtMaxLevel < questModel.NumEnemiesAtMinLevel ? 0 : (questModel.NumEnemiesAtMaxLevel - questModel.NumEnemiesAtMinLevel) / (questModel.MaxLevel - 1f);
            int numSpawned = questModel.NumEnemiesAtMinLevel + (int)(questModel.Level * enemyDeltaPerLevel);

			// backwards
			int numDead = (int)(numSpawned * (1f - questModel.GetNormalizedProgress()));

            return numSpawned - numDead;
        }    
    }
}
