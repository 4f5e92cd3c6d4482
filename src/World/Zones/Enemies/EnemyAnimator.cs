/*
 * Drives an enemy's texture-atlas animations. SetAnimations must be called first; it registers the
 * spawn, idle, attack and death clips and works out the spawn time. While the spawn clip is
 * playing, other play requests only record which clip should follow. An UpdateDispatcher callback
 * switches to that clip once the spawn time has passed. Death plays once and restarts only after
 * another clip has been requested.
 */
using AnimatedTexAtlas;
using DIFramework;
using UnityEngine;
using UpdateDispatch;

namespace World.Zones.Enemies
{
    [RequireComponent(typeof(AnimatedTexAtlasView))]
    public class EnemyAnimator : MonoBehaviour
    {
        public const float ANIMATION_TIME_RATIO = 0.8f;

        public AnimatedTexAtlasView AnimatedTexAtlasView
        {
            get
            {
                if (animatedTexAtlasView == null)
                {
                    animatedTexAtlasView = GetComponent<AnimatedTexAtlasView>();
                }

                return animatedTexAtlasView;
            }
        }

        private AnimatedTexAtlasView animatedTexAtlasView;
        private UpdateDispatcher updateDispatcher;

        private AtlasAnimationData spawnAnimation;
        private float spawnAnimTimeSec;
        private AtlasAnimationData idleAnimation;
        private AtlasAnimationData attackAnimation;
        private AtlasAnimationData deathAnimation;
        private bool animationSetupCompleted;
        private float spawnAnimCompleteTimeSec;
        private bool isSpawning;
        private bool isDying;
        private AtlasAnimationData postSpawnAnimation;

        private void Awake()
        {
            updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
        }

        /// <summary>
        /// Disabling drops the update hook and the spawn state, so the queued follow-up clip is
        /// never played, and a re-enabled enemy can spawn again.
        /// </summary>
        private void OnDisable()
        {
            updateDispatcher.Updated -= updateSpawnAnimation;
            isSpawning = false;
        }

        public void SetAnimations(AtlasAnimationData spawnAnimation, AtlasAnimationData idleAnimation, AtlasAnimationData attackAnimation, AtlasAnimationData deathAnimation)
        {
            this.spawnAnimation = spawnAnimation;
            // The +1 counts frames inclusively and forces float division. For example, frames 0..9
            // at 20 fps give 10/20 = 0.5 s, and scaling by 0.8 gives 0.4 s, so the follow-up clip
            // starts before the spawn clip's last frames.
            spawnAnimTimeSec = (spawnAnimation.EndFrameIndex - spawnAnimation.StartFrameIndex + 1f) / AnimatedTexAtlasView.Fps;
            spawnAnimTimeSec *= ANIMATION_TIME_RATIO;
            AnimatedTexAtlasView.AddAnimation(spawnAnimation);

            this.idleAnimation = idleAnimation;
            AnimatedTexAtlasView.AddAnimation(idleAnimation);

            this.attackAnimation = attackAnimation;
            AnimatedTexAtlasView.AddAnimation(attackAnimation);

            this.deathAnimation = deathAnimation;
            AnimatedTexAtlasView.AddAnimation(deathAnimation);

            animationSetupCompleted = true;
        }

        private void checkSetupCompleted()
        {
            if (!animationSetupCompleted)
            {
                throw new System.Exception("Must call SetAnimations before playing.");
            }
        }

        public void PlaySpawn()
        {
            checkSetupCompleted();

            // A second PlaySpawn during a spawn is ignored and does not restart the timer.
            if (isSpawning)
            {
                return;
            }
            isDying = false;
            isSpawning = true;
            // Idle follows the spawn unless a later request replaces it.
            postSpawnAnimation = idleAnimation;
            AnimatedTexAtlasView.PlayAnimationByName(spawnAnimation.Name, false);

            // Based on Time.time, so the spawn timer follows scaled game time.
            spawnAnimCompleteTimeSec = Time.time + spawnAnimTimeSec;
            updateDispatcher.Updated += updateSpawnAnimation;
        }

        public void PlayIdle(bool forceFromBeginning = false)
        {
            checkSetupCompleted();

            // While spawning, the last clip requested is the one that plays after the spawn.
            if (isSpawning)
            {
                postSpawnAnimation = idleAnimation;
                return;
            }
            isDying = false;
            AnimatedTexAtlasView.PlayAnimationByName(idleAnimation.Name, forceFromBeginning);
        }

        public void PlayAttack()
        {
            checkSetupCompleted();

            if (isSpawning)
            {
                postSpawnAnimation = attackAnimation;
                return;
            }
            isDying = false;
            AnimatedTexAtlasView.PlayAnimationByName(attackAnimation.Name, false);
        }

        public void PlayDeath()
        {
            checkSetupCompleted();

            if (isSpawning)
            {
                postSpawnAnimation = deathAnimation;
                return;
            }

            // The isDying flag stops repeated PlayDeath calls from restarting the clip; the other
            // play methods clear it.
            if (isDying)
            {
                return;
            }
            isDying = true;
            AnimatedTexAtlasView.PlayAnimationByName(deathAnimation.Name, false);
        }

        private void updateSpawnAnimation()
        {
            // Checked every update until the deadline passes; the handler then unsubscribes itself
            // and clears the queued clip.
            if (Time.time >= spawnAnimCompleteTimeSec)
            {
                updateDispatcher.Updated -= updateSpawnAnimation;
                isSpawning = false;
                AnimatedTexAtlasView.PlayAnimationByName(postSpawnAnimation.Name, false);
                postSpawnAnimation = null;
            }
        }
    }
}
