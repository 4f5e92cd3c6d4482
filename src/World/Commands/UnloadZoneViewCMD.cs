/*
 * Tears down the visible zone. It clears the view references on every city, guildhall and quest
 * node controller, starts the async unload of the zone scene by ID, and requests unloading of
 * unused assets. It then clears VisibleZoneController so that LoadZoneViewCMD can bind another
 * zone. When no zone is visible, it only logs a warning.
 */
using AppSceneManagement;
using DIFramework;
using UnityEngine;
using World.Zones;
using World.Zones.Cities;
using World.Zones.Quests;

namespace World.Commands
{
    public class UnloadZoneViewCMD
    {
        private AppSceneController appSceneController;
        private WorldController worldController;

        #region Init

        public UnloadZoneViewCMD()
        {
            worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
        }
        
        #endregion

        #region Public

        public void Execute()
        {
            ZoneController unloadingZoneController = worldController.VisibleZoneController;
            if (unloadingZoneController == null)
            {
                Debug.LogWarning("No zone to unload.");
                return;
            }
            
            // Destroy view references.
            for (int i = 0; i < unloadingZoneController.CityControllers.Count; i++)
            {
                CityController cityController = unloadingZoneController.CityControllers[i];
                // References are cleared before the unload, so controllers do not keep views from
                // the unloaded scene.
                cityController.CityZoneView = null;

                for (int j = 0; j < cityController.NumGuildhallControllers; j++)
                {
                    cityController.GetGuildhallController(j).GuildhallZoneView = null;
                }
                
                for (int j = 0; j < cityController.NumQuestNodeControllers; j++)
                {
                    QuestNodeController questNodeController = cityController.GetQuestNodeController(j);
                    questNodeController.QuestNodeZoneView = null;
                }
            }
            
            // Neither unload call is awaited; the visible zone is cleared at once, while unloading
            // continues in the background.
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(unloadingZoneController.ID);
            Resources.UnloadUnusedAssets();
            worldController.VisibleZoneController = null;
        }

        #endregion
    }
}
