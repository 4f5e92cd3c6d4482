/*
 * Tears down the transmute screen opened by ShowTransmuteSceneCMD. It re-enables the HUD transmute
 * button and the recorded cameras, destroys and unregisters the scene controller, unloads the
 * additive scene and unused assets, and swaps the forge audio for world map or zone audio.
 */
using DIFramework;
using Sounds;
using UnityEngine;
using UI.Hud;
using UI.WorldMap;
using AppSceneManagement;

namespace Transmute.Commands
{
    public class CloseTransmuteSceneCMD
    {
        public CloseTransmuteSceneCMD()
        {
            appSceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<AppSceneController>();
            transmuteSceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<TransmuteSceneController>();
        }

        public void Execute()
        {
            HudUIController hudController = AppContext.Container.GetRegisteredInstance<HudUIController>();
            hudController.HudUIView.TransmuteButton.interactable = true;

            // Only the cameras ShowTransmuteSceneCMD turned off are re-enabled, so cameras that
            // were already off stay off.
            for ( int i = 0; i < transmuteSceneController.DisabledCameras.Count; i++ )
            {
                transmuteSceneController.DisabledCameras[i].enabled = true;
            }

            // The controller is read before it is unregistered, so a later show can register a
            // fresh one.
            transmuteSceneController.Destroy();
            AppContext.Container.UnregisterInstance<TransmuteSceneController>();

            appSceneController.UnloadAdditiveScene("Transmute");
            Resources.UnloadUnusedAssets();

            SoundController.StopMusic();
            SoundController.DeactivateSoundGroup(SoundGroup.Forge);
            // World map audio returns only if its controller is registered and its view is
            // visible; otherwise the zone group is activated.
            if(AppContext.Container.HasRegisteredInstance<UI.WorldMap.WorldMapUIController>() && AppContext.Container.GetRegisteredInstance<UI.WorldMap.WorldMapUIController>().IsViewVisible)
            {
                SoundController.ActivateSoundGroup(SoundGroup.WorldMap);
            }
            else
            {
                SoundController.ActivateSoundGroup(SoundGroup.Zone);
            }
        }

        AppSceneController appSceneController;
        private TransmuteSceneController transmuteSceneController;
    }
}
