using System;
using DIFramework;
using Player;
using OfflineProgress.Commands;
using Transmute.Commands;
using UI;
using UI.Commands;
using UpdateDispatch;
using World;
using World.Commands;

namespace OfflineProgress
{
    public class MobileOfflineProgressController
    {
        /// <summary>
        /// Seconds away before offline progress runs: 180 seconds is three minutes.
        /// </summary>
        private const int OFFLINE_PROGRESS_MIN_TIME_AWAY = 180;

        private WorldController worldController;
        private PlayerModel playerModel;
        private UpdateDispatcher updateDispatcher;

        /// <summary>
        /// Set only on pause; compared with the time on resume.
        /// </summary>
        private DateTime pauseTime;

        public MobileOfflineProgressController()
        {
            updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();

            updateDispatcher.ApplicationFocus += OnApplicationFocus;
        }

        private void OnApplicationFocus(bool focused)
        {
            if (focused)
            {
                onResumeActions();
            }
            else
            {
                onPauseActions();
            }
        }

        private void onPauseActions()
        {
            //We can't call OfflineProgress when we don't know the player yet.
            //This makes sure we can't call OfflineProgress at launch
            //This happens in edit mode. Enter play mode, pause and resume the game and then edit mode, pause and resume.
            if (!AppContext.Container.HasRegisteredInstance<PlayerModel>())
            {
                return;
            }

            //Record pause time
            if (playerModel == null)
            {
                playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            }

            pauseTime = DateTime.UtcNow;

            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Stored as whole seconds since the Unix epoch, truncated to int.
            playerModel.LastSaveGameData.Timestamp = (int)(pauseTime - epoch).TotalSeconds;
        }

        private void onResumeActions()
        {
            //We can't call OfflineProgress when we don't know the player yet.
            //This makes sure we can't call OfflineProgress at launch
            //This happens in edit mode. Enter play mode, pause and resume the game and then edit mode, pause and resume.
            if (!AppContext.Container.HasRegisteredInstance<WorldController>())
            {
                return;
            }

            if (worldController == null)
            {
                worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
            }

            // Only absences longer than the threshold close the side scenes and show the offline
            // screen; shorter ones resume as they were.
            if ((DateTime.UtcNow - pauseTime).TotalSeconds > OFFLINE_PROGRESS_MIN_TIME_AWAY)
            {
                new CloseAdditiveScenesCMD(OnAdditiveScenesClosed).Execute();
            }
        }

        private void OnAdditiveScenesClosed()
        {
            // The zone view is unloaded only if one is visible, before the UI views are hidden and
            // the offline progress screen is shown.
            if (worldController.VisibleZoneController != null)
            {
                new UnloadZoneViewCMD().Execute();
            }

            AppContext.Container.GetRegisteredInstance<RootUIController>().HideAllUIViews();

            new ShowOfflineProgressUICMD(OnOfflineCompleteHandler).Execute();
        }

        private void OnOfflineCompleteHandler()
        {
            new DetermineStartingViewCMD().Execute();
        }
    }
}
