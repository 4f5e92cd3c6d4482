/*
 * Tears down the card collection scene and reverses what ShowCardCollectionSceneCMD set up. It
 * makes the HUD's transmute button clickable again and re-enables the cameras recorded on the
 * scene controller. It then destroys that controller, unregisters it, unloads the additive scene
 * and releases unused assets.
 */
using UI.Hud;
using UnityEngine;
using AppSceneManagement;
using DIFramework;

namespace CardCollection.Commands
{
    public class CloseCardCollectionSceneCMD
    {
        private AppSceneController appSceneController;
        private CardCollectionSceneController cardCollectionSceneController;
        private HudUIController hudUIController;

        public CloseCardCollectionSceneCMD()
        {
            appSceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<AppSceneController>();
            cardCollectionSceneController = AppContext.Container.GetRegisteredInstance<CardCollectionSceneController>();
            hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
        }

        public void Execute()
        {
            hudUIController.HudUIView.TransmuteButton.interactable = true;

            for (int i = 0; i < cardCollectionSceneController.DisabledCameras.Count; i++)
            {
                cardCollectionSceneController.DisabledCameras[i].enabled = true;
            }

            DependencyContainer appDependencyContainer = AppContext.Instance.DependencyContainer;

            // The controller's camera list is read above, so destroying and unregistering the
            // controller has to wait until the cameras are restored.
            cardCollectionSceneController.Destroy();
            appDependencyContainer.UnregisterInstance<CardCollectionSceneController>();

            appSceneController.UnloadAdditiveScene("CardCollection");

            // Runs last so that assets referenced only by the unloaded scene can be released.
            Resources.UnloadUnusedAssets();
        }
    }
}
