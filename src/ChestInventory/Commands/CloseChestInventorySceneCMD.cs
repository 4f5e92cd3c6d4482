/*
 * Tears down the additive chest inventory scene and returns control to the HUD. The constructor
 * resolves its collaborators from the dependency container, so it must be created while the scene
 * controller is still registered. Execute then restores the HUD buttons and saves when chests were
 * opened. It undoes the scene controller's gems subscription and camera changes, unregisters the
 * controller, unloads the scene and its unused assets, and switches the sounds back to the world
 * map or zone group.
 */
using DIFramework;
using AppSceneManagement;
using ChestInventory;
using UI.WorldMap;
using UI.Hud;
using Player;
using Sounds;
using UnityEngine;

namespace ChestInventory.Commands
{
    public class CloseChestInventorySceneCMD
    {
        private AppSceneController appSceneController;
        private ChestInventorySceneController chestInventorySceneController;
        private Inventory.InventoryModel playerInventoryModel;
        private SaveGame.SaveGameController saveGameController;

        public CloseChestInventorySceneCMD ()
        {
            appSceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<AppSceneController>();
            chestInventorySceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<ChestInventorySceneController>();
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            saveGameController = AppContext.Container.GetRegisteredInstance<SaveGame.SaveGameController>();
        }

        public void Execute ()
        {
            var hudController = AppContext.Container.GetRegisteredInstance<HudUIController>();
            hudController.HudUIView.VaultButton.interactable = true;
            hudController.HudUIView.MapVaultButton.interactable = true;
            hudController.HudUIView.MapCardCollectionButton.interactable = true;

            //save the game if the player opened chests
            if (chestInventorySceneController.ChestsOpened)
            {
                // Saving only when ChestsOpened is set avoids a save for a visit that changed
                // nothing.
                saveGameController.SaveGame();
            }

            //remove listeners
            playerInventoryModel.GemsCurrencyAmountUpdated -= chestInventorySceneController.OnGemsUpdated;

            //enable cameras
            for (int i = 0; i < chestInventorySceneController.DisabledCameras.Count; i++)
            {
                // Re-enables each camera that the scene controller recorded as disabled.
                chestInventorySceneController.DisabledCameras[i].enabled = true;
            }

            DependencyContainer dependencyContainer = AppContext.Instance.DependencyContainer;
            dependencyContainer.UnregisterInstance<ChestInventorySceneController>();
            appSceneController.UnloadAdditiveScene("ChestInventory");
            // Called after the scene unload is requested, so assets that only the chest scene
            // referenced become candidates to be freed.
            Resources.UnloadUnusedAssets();
            SoundController.StopMusic();
            SoundController.DeactivateSoundGroup(SoundGroup.Vault);

            // The world map group is chosen only when its controller is registered and its view is
            // visible; otherwise the zone group plays.
            if (AppContext.Container.HasRegisteredInstance<WorldMapUIController>() && AppContext.Container.GetRegisteredInstance<WorldMapUIController>().IsViewVisible)
            {
                SoundController.ActivateSoundGroup(SoundGroup.WorldMap);
            }
            else
            {
                SoundController.ActivateSoundGroup(SoundGroup.Zone);
            }
        }
    }
}
