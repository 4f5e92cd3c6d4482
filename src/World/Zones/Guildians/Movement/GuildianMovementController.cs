/*
 * Drives per-frame movement tweens for guildian controllers that have a view, holding them in a
 * fixed array of 1024 slots. TweenGuildian puts a controller in a free slot, subscribes to its
 * despawn and turn-completed events, and hooks onUpdated to the update dispatcher when the first
 * tween starts. On each dispatched update, every occupied slot's view tween advances by
 * Time.deltaTime. A slot is freed once its tween completes or its view is gone, and the dispatcher
 * hook is removed when the tweening count falls back to zero. The two event handlers only detach
 * subscriptions; only onUpdated clears slots.
 */
using DIFramework;
using TurnBased;
using UpdateDispatch;
using UnityEngine;

namespace World.Zones.Guildians.Movement
{
    public class GuildianMovementController
    {
        /// <summary>
        /// Capacity of the slot array; getFreeIndex throws once all 1024 slots hold a controller.
        /// </summary>
        private const int MAX_TWEENS = 1024;
        private GuildianZoneController[] guildianZoneControllers = new GuildianZoneController[MAX_TWEENS];
        /// <summary>
        /// Slot where the last free-slot search ended; searching resumes here, so slots are handed
        /// out round-robin instead of always from zero.
        /// </summary>
        private int currentIndex;
        private UpdateDispatcher updateDispatcher;
        /// <summary>
        /// Number of occupied slots; its moves between 0 and 1 decide when onUpdated is added to or
        /// removed from the dispatcher.
        /// </summary>
        private int numGuildiansTweening;

        public GuildianMovementController()
        {
            updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
        }

        public void TweenGuildian(GuildianZoneController guildianZoneController)
        {
            // A controller without a view has no MovementTween to advance, so it is rejected
            // before it takes a slot.
            if (guildianZoneController.GuildianZoneView == null)
                throw new System.Exception("Can only tween guildians that have a view.");
                
            // If every slot is full, getFreeIndex throws here, so nothing below runs and the count
            // is unchanged.
            guildianZoneControllers[getFreeIndex()] = guildianZoneController;

            // Removing before adding leaves at most one subscription of each handler per
            // controller, even when it is tweened again while still subscribed.
            guildianZoneController.Despawned -= onGuildianDespawned;
            guildianZoneController.Despawned += onGuildianDespawned;

            guildianZoneController.TurnActionCompleted -= onGuildianTurnCompleted;
            guildianZoneController.TurnActionCompleted += onGuildianTurnCompleted;
            
            // Subscribes only on the 0 to 1 transition, so onUpdated is registered once however
            // many guildians are tweening.
            if (numGuildiansTweening == 0)
                updateDispatcher.Updated += onUpdated;
            ++numGuildiansTweening;
        }

        private int getFreeIndex()
        {
            // Fast path that reuses the last slot if it is free. For example, after slot 5 is
            // filled, the next call finds 5 occupied and moves on to 6.
            if (guildianZoneControllers[currentIndex] == null)
                return currentIndex;

            // Steps forward at most MAX_TWEENS times and wraps 1023 back to 0, so each slot is
            // checked once before giving up.
            for (int i = 0; i < GuildianMovementController.MAX_TWEENS; ++i)
            {
                ++currentIndex;
                if (currentIndex >= GuildianMovementController.MAX_TWEENS)
                    currentIndex = 0;

                if (guildianZoneControllers[currentIndex] == null)
                    return currentIndex;
            }

            throw new System.Exception("GuildianMovementController Reached max tweens.");
        }

        private void onUpdated()
        {
            // Scans the whole array rather than the first numGuildiansTweening entries, because
            // round-robin allocation and frees scatter the occupied slots.
            for (int i = 0; i < guildianZoneControllers.Length; ++i)
            {
                GuildianZoneController guildianZoneController = guildianZoneControllers[i];
                if (guildianZoneController != null)
                {
                    // A view that has gone since queueing is treated like a finished tween, so its
                    // slot is still released.
                    bool isViewNull = guildianZoneController.GuildianZoneView == null;
                    bool isCompleted = false;

                    if (!isViewNull)
                        isCompleted = guildianZoneController.GuildianZoneView.MovementTween.Update(Time.deltaTime);

                    if (isViewNull || isCompleted)
                    {
                        guildianZoneController.Despawned -= onGuildianDespawned;
                        guildianZoneController.TurnActionCompleted -= onGuildianTurnCompleted;
                        guildianZoneControllers[i] = null;
                        --numGuildiansTweening;
                        // The last finishing tween removes the per-frame hook; the next
                        // TweenGuildian call adds it again.
                        if (numGuildiansTweening == 0)
                            updateDispatcher.Updated -= onUpdated;
                    }
                }
            }
        }

        /// <summary>
        /// Only drops the event subscriptions; the slot stays occupied until onUpdated sees the
        /// tween complete or the view gone.
        /// </summary>
        private void onGuildianTurnCompleted(GuildianZoneController guildianZoneController, TurnBasedAction turnBasedAction)
        {
            guildianZoneController.Despawned -= onGuildianDespawned;
            guildianZoneController.TurnActionCompleted -= onGuildianTurnCompleted;
        }

        private void onGuildianDespawned(GuildianZoneController guildianZoneController)
        {
            guildianZoneController.Despawned -= onGuildianDespawned;
            guildianZoneController.TurnActionCompleted -= onGuildianTurnCompleted;
        }
    }
}
