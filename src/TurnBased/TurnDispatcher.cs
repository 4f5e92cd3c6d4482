using System;
using UnityEngine;
using Utils;
using DIFramework;

namespace TurnBased {

    /// <summary>
    /// more of a multi-turn ticker than a traditional "Turn-based" mechanism, but kept the same name out of habit.
    /// </summary>
    public class TurnDispatcher : CircularEventDispatcher<ITurnListener> {

        /// <summary>
        /// A ticker driven by the shared update dispatcher. It emits a turn every TurnDelaySec, and
        /// unless IgnoreUpdateDelay is set it waits a number of frames between the timer expiring
        /// and the dispatch.
        /// </summary>
        public float TurnDelaySec;
        public int TurnsElapsed { get; private set; }
        public bool IsActive { get; private set; }

        private UpdateDispatch.UpdateDispatcher updateDispatcher;
        private float turnTimeElapsedSec;

        public bool IgnoreUpdateDelay;
        private int updateDelay;
        private int updateDelayElapsed;
        private bool isDelaying;

        public TurnDispatcher(int updateDelay, float turnDelaySec = 1f):base(600, 150)
        {
            const string exceptionMessage = "updateDelay must be >= 1.";

            // Zero and negative values are rejected.
            if (updateDelay <= 0) {
                throw new Exception(exceptionMessage);
            }

            this.updateDelay = updateDelay;
            this.TurnDelaySec = turnDelaySec;

            updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatch.UpdateDispatcher>();
            // A new dispatcher is already subscribed and ticking. Call Pause before ForceTurns.
            Resume();
        }

        private Action m_OnAllTurnsDispatched;
        /// <summary>
        /// Event is dispatched after a turn has been iterated over listeners.
        /// </summary>
        public event Action OnAllTurnsDispatched
        {
            add
            {
                Action handler = m_OnAllTurnsDispatched;
                Action previousHandler;
                do
                {
                    previousHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref m_OnAllTurnsDispatched, previousHandler + value, previousHandler);
                } while (handler != previousHandler);
            }
            remove
            {
                Action handler = m_OnAllTurnsDispatched;
                Action previousHandler;
                do
                {
                    previousHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref m_OnAllTurnsDispatched, previousHandler - value, previousHandler);
                } while (handler != previousHandler);
            }
        }

        public void Resume() {
            IsActive = true;
            updateDispatcher.Updated += onUpdated;
        }

        public void Pause() {
            IsActive = false;
            // Pause only unsubscribes. The time already accumulated is kept and counts after
            // Resume.
            updateDispatcher.Updated -= onUpdated;
        }

        private void onUpdated() {

            // Time keeps accumulating during the frame delay, so the next turn's timer is already
            // running.
            turnTimeElapsedSec += Time.deltaTime;

            // delay until fixed frame delay has elapsed to continue turn dipatches.
            if (isDelaying) {

                // With updateDelay 2 the dispatch happens on the third update after the timer
                // expires: the counter goes 1, 2, and then 2 >= 2 lets the turn through.
                if (updateDelayElapsed >= updateDelay) {
                    updateDelayElapsed = 0;
                    isDelaying = false;
                } else {
                    updateDelayElapsed += 1;
                    return;
                }
            } else {

                // leave if turn delay has not elapsed yet.
                if (turnTimeElapsedSec < TurnDelaySec) {
                    return;
                }

                // turn has elapsed, dispatch turn to listeners.
                turnTimeElapsedSec -= TurnDelaySec;

                // delay until fixed frame delay has elapsed to continue turn dipatches.
                if (IgnoreUpdateDelay == false)
                {
                    isDelaying = true;
                    updateDelayElapsed += 1;
                    return;
                }
            }

            // TurnsElapsed counts every turn, with or without listeners. ForceTurns never advances
            // it.
            TurnsElapsed++;
            if (NumListeners > 0) {
                dispatchToListeners();
            }
        }

        /// <summary>
        /// Force the desired number of turn dispatches.
        /// No guards exist to handle unexpected load locks if used improperly.
        /// For use for forging when player not online ---> forcing turns to calc time passed
        /// </summary>
        /// <param name="count">Count.</param>
        public void ForceTurns (int count) {

            // Forcing turns while ticking would interleave with the timed dispatches.
            if (IsActive == true) {
                throw new Exception("Must pause TurnDispatcher before forcing turns.");
            }

            if (NumListeners > 0) {
                for (int i = 0; i < count; i++) {
                    dispatchToListeners();
                }
            }
        }

        protected override void dispatchToListeners()
        {
            // Only listeners added on or before this iteration number are notified, so a listener
            // added during the loop waits for the next turn.
            uint dispatchIter = dispatchIteration;

            if (dispatchIteration == uint.MaxValue)
            {
                dispatchIteration = 0;
            }
            else
            {
                dispatchIteration += 1;
            }

            for (int i = 0; i < listeners.Length; ++i)
            {
                if (isOccupied[i] && addedOnDispatchIteration[i] <= dispatchIter)
                {
                    listeners[i].onNextTurnStarted();
                }
            }

            // After wrapping past uint.MaxValue, every stored add-iteration is reset to 0 so that
            // no listener is skipped after the wrap.
            if (dispatchIteration == 0)
            {
                for (int i = 0; i < listeners.Length; ++i)
                {
                    if (isOccupied[i])
                    {
                        addedOnDispatchIteration[i] = 0;
                    }
                }
            }

            // The handler is copied to a local before the null check so that an unsubscribe in
            // between cannot cause a null call.
            Action onAllTurnsDispatchedHandler = m_OnAllTurnsDispatched;// C#6 elvis operator not supported by Unity Mono framework
            if (onAllTurnsDispatchedHandler != null)
            {
                onAllTurnsDispatchedHandler();
            }
        }
    }
}
