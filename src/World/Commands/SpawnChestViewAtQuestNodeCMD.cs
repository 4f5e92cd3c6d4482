/*
 * Spawns a chest view for a quest node and animates it. The chest jumps from the node's position
 * to a random drop point of the node's current quest, plays impact particles and grows to three
 * times its size. After a short wait it plays particles and destroys itself. Each step starts from
 * the previous step's completion callback, first the tween OnComplete and then a coroutine on the
 * shared CoRoutineRunner, and the animation component is kept in a field across these steps.
 */
using CoRoutine;
using DG.Tweening;
using Inventory.Chests;
using Inventory.Chests.Commands;
using UnityEngine;
using World.Zones.Chests;
using World.Zones.Quests;

namespace World.Commands
{
    public class SpawnChestViewAtQuestNodeCMD
    {
        #region Init
        
        public SpawnChestViewAtQuestNodeCMD(QuestNodeController questNodeController, ChestItemModel chestItemModel)
        {
            this.questNodeController = questNodeController;
            this.chestItemModel = chestItemModel;

            coRoutineRunner = DIFramework.AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
        }

        #endregion

        #region Public

        public void Execute()
        {
            // Spawn chest
            new SpawnChestViewCMD(chestItemModel, true, onChestSpawned, null).Execute();
        }

        #endregion

        #region Private
		
        private void onChestSpawned(ChestView chestView, ChestItemModel chestItemModel)
        {
            chestZoneViewAnimation = chestView.gameObject.GetComponent<ChestZoneViewAnimation>();
            
            // Move to random point on island
            Vector3 questNodePosition = questNodeController.QuestNodeZoneView.transform.position;
            // The drop point is a local offset added to the node's world position, and it needs a
            // non-null CurrentQuestModel.
            Vector3 droppedChestPosition = questNodePosition + questNodeController.QuestNodeModel.CurrentQuestModel.GetRandomChestDropPointLocal();
            
            // Animate chest
            chestZoneViewAnimation.transform.localScale = SPAWN_SCALE;
            chestZoneViewAnimation.transform.position = questNodePosition;
            // A single jump of JUMP_HEIGHT over JUMP_DURATION; InCubic starts slowly and speeds up
            // toward the landing.
            Sequence jumpSequence = chestZoneViewAnimation.transform.DOJump(droppedChestPosition, JUMP_HEIGHT, 1, JUMP_DURATION);
            jumpSequence.SetEase(Ease.InCubic);
            jumpSequence.OnComplete(onJupmpCompleted);
        }

        private void onJupmpCompleted()
        {
            chestZoneViewAnimation.PlayImpactParticles();
            scaleTween = chestZoneViewAnimation.transform.DOScale(SCALE, SCALE_DURATION);
            scaleTween.OnComplete(onScaleTweenCompleted);
        }

        private void onScaleTweenCompleted()
        {
            // The coroutine runs on the shared runner because this command is not a MonoBehaviour
            // and cannot start coroutines itself.
            coRoutineRunner.StartCoroutine(destroyChestViewAfterDelay());
        }

        private System.Collections.IEnumerator destroyChestViewAfterDelay()
        {
            yield return new WaitForSeconds(CHEST_DESTROY_DELAY_SEC);

            // Unspawn chest (play particles)
            chestZoneViewAnimation.PlayParticlesAndDestroy();
        }
        
        #endregion
        
        #region Private

        private static readonly Vector3 SPAWN_SCALE = new Vector3(1, 1, 1);
        private const float SCALE = 3f;
        private const float JUMP_DURATION = .5f;
        private const float SCALE_DURATION = 1.5f;
        private const float JUMP_HEIGHT = 15f;
        /// <summary>
        /// The jump, scale and wait together take 0.5 + 1.5 + 0.5 = 2.5 seconds before the destroy
        /// particles start.
        /// </summary>
        private const float CHEST_DESTROY_DELAY_SEC = .5f;
		
        private QuestNodeController questNodeController;
        private ChestItemModel chestItemModel;
        private CoRoutineRunner coRoutineRunner;
        private ChestZoneViewAnimation chestZoneViewAnimation;
        private Tweener scaleTween;
        
        #endregion
    }
}
