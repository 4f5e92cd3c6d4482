/*
 * Drives one guildian in a zone from turn events and mirrors the results on its optional view.
 * Walk sets the model's current action to the walk action, subscribes to the turn dispatcher and
 * starts a movement tween. onNextTurnStarted counts elapsed turns, and when a non-looping action
 * finishes it stops the tween, unsubscribes and raises TurnActionCompleted. The model and view can
 * be attached and detached at any time, and cached null flags gate every view update.
 * ResetAndRemoveListeners returns the controller to a blank state for pooling.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TurnBased;
using CoRoutine;
using Inventory.Guildians;
using World.Zones.Guildians.Movement;

namespace World.Zones.Guildians
{
    public class GuildianZoneController : ITurnListener
    {
        public event Action<GuildianZoneController, TurnBasedAction> TurnActionCompleted;
        public event Action<GuildianZoneController> Despawned;

        /// <summary>
        /// Invoked only through ForceReturnToGuildhall; the controller takes no other action
        /// itself.
        /// </summary>
        public Action<GuildianZoneController> ReturnToGuildhall;
        public TurnDispatcher ZoneTurnDispatcher;

        GuildianZoneView guildianZoneView;
        /// <summary>
        /// Cached null state of the view, updated only by the GuildianZoneView setter.
        /// </summary>
        bool isGuildianZoneViewNull = true;

        public bool IsDespawned = false;
        /// <summary>
        /// -1 means no owning city is assigned; reset to it on pooling.
        /// </summary>
        public int OwnerCityZoneBasedIndex = -1;
        
        /// <summary>
        /// Public, but kept in step with the model by the GuildianZoneModel setter.
        /// </summary>
        public bool IsGuildianZoneModelNull = true;
        GuildianZoneModel guildianZoneModel;
        GuildianMovementController guildianMovementController;
        private CoRoutineRunner coRoutineRunner;

        public GuildianZoneController()
        {
            guildianMovementController = DIFramework.AppContext.Container.GetRegisteredInstance<GuildianMovementController>();
            coRoutineRunner = DIFramework.AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
        }
        public GuildianZoneView GuildianZoneView
        {
            get
            {
                return guildianZoneView;
            }
            set
            {
                guildianZoneView = value;
                isGuildianZoneViewNull = value == null;
                if (!isGuildianZoneViewNull)
                {
                    // Positioning waits a frame through a coroutine so model and destinations
                    // assigned after the view are picked up.
                    coRoutineRunner.StartCoroutine(initGuildianViewWorldPosition());
                }
            }
        }

        public GuildianZoneModel GuildianZoneModel
        {
            get
            {
                return guildianZoneModel;
            }
            set
            {
                if (value == null)
                {
                    // Detaching the model also stops turn updates, so a detached controller gets
                    // no further onNextTurnStarted calls.
                    ZoneTurnDispatcher.RemoveListener(this);
                }
                IsGuildianZoneModelNull = value == null;
                guildianZoneModel = value;
            }
        }
        public void ResetAndRemoveListeners()
        {
            // The model is cleared through its setter first because that setter removes the
            // listener via ZoneTurnDispatcher, which is nulled a few lines later.
            if (!IsGuildianZoneModelNull)
            {
                GuildianZoneModel = null;
            }
            if (!isGuildianZoneViewNull)
            {
                GuildianZoneView = null;
            }

            // Dropping all subscribers keeps a pooled controller from notifying its previous
            // users.
            TurnActionCompleted = null;
            Despawned = null;
            ReturnToGuildhall = null;
            ZoneTurnDispatcher = null;
            OwnerCityZoneBasedIndex = -1;
            IsDespawned = true;
        }

        public void ForceDespawn()
        {
            // The tween is only finished when both model and view are attached.
            if (!IsGuildianZoneModelNull && !isGuildianZoneViewNull)
            {
                guildianZoneView.MovementTween.ForceCompletion();
            }
            if (Despawned != null)
                Despawned(this);
        }
        public void ForceReturnToGuildhall()
        {
            if (ReturnToGuildhall != null)
                ReturnToGuildhall(this);
        }
        public void Walk(bool usePreviousWorldPosition)
        {
            // The walk action is reset and made current before subscribing, so the next turn
            // counts from this walk.
            guildianZoneModel.WalkTurnAction.Reset();
            guildianZoneModel.CurrentTurnAction = guildianZoneModel.WalkTurnAction;
            ZoneTurnDispatcher.AddListener(this);

            if (!isGuildianZoneViewNull)
            {
                doWalkTween(usePreviousWorldPosition);
            }
        }

        void doWalkTween(bool usePreviousWorldPosition)
        {
            // A tween already in progress is left alone, so calling Walk mid-move does not restart
            // the motion.
            if (guildianZoneView.MovementTween.Completed)
            {
                // Duration covers the turns still to go, e.g. 2 remaining turns with a 0.5 s turn
                // delay give a 1 s tween.
                float moveDuration = ZoneTurnDispatcher.TurnDelaySec * guildianZoneModel.CurrentTurnAction.TurnsRemaining;
                // usePreviousWorldPosition starts from where the view currently stands; otherwise
                // the walk starts from the previous destination.
                Vector3 fromPos = usePreviousWorldPosition ? guildianZoneView.TransformRef.position : guildianZoneModel.PreviousDestination.WorldPosition;
                Vector3 toPos = guildianZoneModel.NextDestination.WorldPosition;
                // Offsets the tween by the share already walked, e.g. 1 of 3 turns elapsed gives
                // about 0.333.
                float normalizedTimeOffset = guildianZoneModel.CurrentTurnAction.TurnsElapsed / (float)guildianZoneModel.CurrentTurnAction.TotalTurnsToComplete;
                guildianZoneView.MovementTween.Set(fromPos, toPos, moveDuration, normalizedTimeOffset);
                guildianMovementController.TweenGuildian(this);
                guildianZoneView.GuildianAnimator.OrientFromMovement(fromPos, toPos);
                guildianZoneView.GuildianAnimator.PlayAnimation(GuildianAnimation.Walk);
            }
        }

        IEnumerator initGuildianViewWorldPosition()
        {
            // Skips positioning when the view is gone or a tween is already running.
            if (guildianZoneView == null || !guildianZoneView.MovementTween.Completed)
            {
                yield break; //Guildian has already been initialized or has started moving
            }
            yield return null; //wait for views to get assigned
            if (!isGuildianZoneViewNull)
            {
                // A guildian mid-walk resumes its tween; any other state places it directly at its
                // next destination.
                if (guildianZoneModel.CurrentTurnAction == guildianZoneModel.WalkTurnAction)
                {
                    doWalkTween(false);
                }
                else
                {
                    guildianZoneView.TransformRef.position = guildianZoneModel.NextDestination.WorldPosition;
                }
            }
        }

        public void onNextTurnStarted()
        {
            // The model can be cleared before the dispatcher stops calling, so this guard keeps a
            // despawned guildian from being advanced.
            if (IsGuildianZoneModelNull)
                return; // Guildian may have been despawned already.

            if (guildianZoneModel.CurrentTurnAction != null)
            {
                guildianZoneModel.CurrentTurnAction.TurnsElapsed++;
                // Looping actions never complete here. A non-looping 3-turn walk completes at the
                // third turn start, when TurnsElapsed reaches 3.
                if (!guildianZoneModel.CurrentTurnAction.IsLooping && guildianZoneModel.CurrentTurnAction.TurnsElapsed >= guildianZoneModel.CurrentTurnAction.TotalTurnsToComplete)
                {
                    TurnBasedAction completedAction = guildianZoneModel.CurrentTurnAction;
                    // The current action is cleared before the event fires, so a handler can start
                    // a new action without this one being treated as still running.
                    guildianZoneModel.CurrentTurnAction = null;
                    if (!isGuildianZoneViewNull)
                    {
                        guildianZoneView.MovementTween.ForceCompletion();
                    }
                    // Unsubscribes so no further turns are counted until the next Walk.
                    ZoneTurnDispatcher.RemoveListener(this);

                    if (TurnActionCompleted != null)
                        TurnActionCompleted(this, completedAction);
                }
            }
        }
        public void Attack(Vector3 targetWorldPosition)
        {
            if (!isGuildianZoneViewNull)
            {
                guildianZoneView.GuildianAnimator.PlayAnimation(GuildianAnimation.Attack);
                guildianZoneView.GuildianAnimator.OrientToWorldDestination(targetWorldPosition);
            }
        }

        public void Idle(Vector3 targetWorldPosition)
        {
            if (!isGuildianZoneViewNull)
            {
                guildianZoneView.GuildianAnimator.PlayAnimation(GuildianAnimation.Idle);
                guildianZoneView.GuildianAnimator.OrientToWorldDestination(targetWorldPosition);
            }
        }

        public void Explore(Vector3 targetWorldPosition)
        {
            if (!isGuildianZoneViewNull)
            {
                guildianZoneView.GuildianAnimator.PlayAnimation(GuildianAnimation.Explore);
                guildianZoneView.GuildianAnimator.OrientToWorldDestination(targetWorldPosition);
            }
        }
        /// <summary>
        /// Returns true once health reaches zero; the health bar is shown only while health is
        /// below full.
        /// </summary>
        public bool ApplyDamage(double damage, int playerLevel, bool ignoreDefense)
        {
            float normalizedHealth = guildianZoneModel.ApplyDamageAndGetNormalizedHealth(damage, playerLevel, ignoreDefense);
            if (!isGuildianZoneViewNull)
            {
                guildianZoneView.GuildianBarsShaderView.IsHealthBarVisible = normalizedHealth < 1f;
                guildianZoneView.GuildianBarsShaderView.NormalizedHealth = normalizedHealth;
            }
            return normalizedHealth <= 0f;
        }
        /// <summary>
        /// Healing can bring health back to full, which hides the bar again.
        /// </summary>
        public void ApplyHealing(double healingAmount)
        {
            float normalizedHealth = guildianZoneModel.ApplyHealingAndGetNormalizedHealth(healingAmount);
            if (!isGuildianZoneViewNull)
            {
                guildianZoneView.GuildianBarsShaderView.IsHealthBarVisible = normalizedHealth < 1f;
                guildianZoneView.GuildianBarsShaderView.NormalizedHealth = normalizedHealth;
            }
        }
    }
}
