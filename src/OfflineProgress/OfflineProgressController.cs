/*
 * Replays a given number of game turns in bulk, spread over frames so the game keeps rendering.
 * Calculate pauses every active zone's turn dispatcher and subscribes to the update loop. Each
 * update forces up to TurnsPerFrame turns on every zone and reports progress. When the count
 * reaches zero the controller unsubscribes, resumes the zones and raises OfflineProgressCompleted.
 */
using System;
using DIFramework;
using UpdateDispatch;
using World;

namespace OfflineProgress
{
    public class OfflineProgressController
    {
        /// <summary>
        /// Must stay positive while a run is active, since each frame's step size comes from it.
        /// </summary>
        public int TurnsPerFrame = 100;
        public event Action OfflineProgressCompleted;
        public event Action<float, int> OfflineProgressTurnCompleted;

        private UpdateDispatcher updateDispatcher;
        private WorldController worldController;

        private int turnsRemaining;
        /// <summary>
        /// Holds 1/turns so progress is a multiplication; with 250 turns it is 0.004.
        /// </summary>
        private float numTurnsRecip;
        private int turnsElapsed;

        public OfflineProgressController()
        {
            updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
            worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
        }

        public bool IsActive
        {
            get;
            private set;
        }

        public void Calculate(int turns)
        {
            if (IsActive)
            {
                throw new Exception("OfflineProgressController is already running.");
            }

            // Zero or negative turns return without pausing zones or raising any event, including
            // OfflineProgressCompleted.
            if (turns <= 0)
            {
                return;
            }

            turnsRemaining = turns;
            turnsElapsed = 0;
            numTurnsRecip = 1.0f / turns;

            IsActive = true;

            //Pause all running zones
            for (int i = 0, len = worldController.ActiveZoneControllers.Count; i < len; ++i)
            {
                worldController.ActiveZoneControllers[i].TurnDispatcher.Pause();
            }

            updateDispatcher.Updated += onUpdated;
        }

        private void onUpdated()
        {
            //Execute turns in chunks over multiple frames to allow unity to maintain 60 FPS
            int turnsThisFrame = turnsRemaining >= TurnsPerFrame ? TurnsPerFrame : turnsRemaining;

            turnsRemaining -= turnsThisFrame;
            turnsElapsed += turnsThisFrame;

            for (int i = 0, len = worldController.ActiveZoneControllers.Count; i < len; ++i)
            {
                worldController.ActiveZoneControllers[i].TurnDispatcher.ForceTurns(turnsThisFrame);
            }

            //Let listeners know how far we have progressed
            // param1: number between 0(0%) and 1(100%) representing percentage complete
            // param2: turns remaining before complete
            if (OfflineProgressTurnCompleted != null)
            {
                OfflineProgressTurnCompleted(turnsElapsed * numTurnsRecip, turnsRemaining);
            }

            //Check if done
            if (turnsRemaining == 0)
            {
                onCompleted();
            }
        }

        private void onCompleted()
        {
            // IsActive is cleared before OfflineProgressCompleted fires, so a listener may start a
            // new Calculate.
            IsActive = false;
            updateDispatcher.Updated -= onUpdated;

            //Resume all running zones
            for (int i = 0, len = worldController.ActiveZoneControllers.Count; i < len; ++i)
            {
                worldController.ActiveZoneControllers[i].TurnDispatcher.Resume();
            }

            if (OfflineProgressCompleted != null)
            {
                OfflineProgressCompleted();
            }
        }
    }
}
