/*
 * Closes the Theatre overlay opened by ShowTheatreSceneCMD. It makes the HUD ad button clickable
 * again and re-enables the cameras recorded when the overlay opened. It then unregisters the scene
 * controller, unloads the additive "Theatre" scene and releases unused assets. The controller is
 * resolved in the constructor, so the command must be created while the controller is still
 * registered.
 */
using CoRoutine;
using DIFramework;
using UI;
using UI.Hud;
using UnityEngine;
using AppSceneManagement;

namespace Theatre.Commands
{
    public class CloseTheatreSceneCMD
    {
        private AppSceneController appSceneController;
        private TheatreSceneController theatreSceneController;

        public CloseTheatreSceneCMD()
        {
            appSceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<AppSceneController>();
            theatreSceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<TheatreSceneController>();
        }

        public void Execute()
        {
            HudUIController hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
            hudUIController.HudUIView.AdWatchAndBuffButton.AddWatchButton.interactable = true;

            // Re-enables only the cameras the show command switched off.
            for (int i = 0; i < theatreSceneController.DisabledCameras.Count; ++i)
            {
                theatreSceneController.DisabledCameras[i].enabled = true;
            }

            // Unregistered before the scene unloads, so the container no longer hands out a
            // controller whose view is being removed.
            AppContext.Container.UnregisterInstance<TheatreSceneController>();
            appSceneController.UnloadAdditiveScene("Theatre");

            Resources.UnloadUnusedAssets();
        }
    }
}
