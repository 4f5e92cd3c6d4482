/*
 * Fetches dailies progress from the service and stores it on the player model. It then calls the
 * completion handler whether the request succeeded or failed.
 */
using DIFramework;
using Net.Services.Daily;
using Player;
using UnityEngine;

namespace Dailies.Commands
{
    public class LoadDailiesProgressCMD
    {
        private System.Action onCompleteHandler;
        private DailiesService dailiesService;
        private PlayerModel playerModel;

        public LoadDailiesProgressCMD(System.Action onCompleteHandler)
        {
            this.onCompleteHandler = onCompleteHandler;

            dailiesService = AppContext.Container.GetRegisteredInstance<DailiesService>();
            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
        }

        public void Execute()
        {
            // The handlers are attached before the request, so a response raised during
            // GetDailiesProgress is not missed.
            dailiesService.DailiesProgressFailed += onGetDailiesProgressFailed;
            dailiesService.DailiesProgressReceived += onDailiesProgressReceived;

            dailiesService.GetDailiesProgress();
        }

        private void onGetDailiesProgressFailed()
        {
            // Both handlers are detached on either outcome, so a later response from the service
            // does not reach this command again.
            dailiesService.DailiesProgressFailed -= onGetDailiesProgressFailed;
            dailiesService.DailiesProgressReceived -= onDailiesProgressReceived;

            // On failure the player model keeps whatever dailies progress it already had.
            Debug.LogWarning("Getting Daily Data failed. Defaulting to initial values.");

            onCompleteHandler();
        }

        private void onDailiesProgressReceived(DailiesProgressModel dailiesProgressModel)
        {
            dailiesService.DailiesProgressFailed -= onGetDailiesProgressFailed;
            dailiesService.DailiesProgressReceived -= onDailiesProgressReceived;

            playerModel.DailiesProgressModel = dailiesProgressModel;

            onCompleteHandler();
        }
    }
}
