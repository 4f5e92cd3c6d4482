/*
 * Opens the chest inventory scene on top of the current one. Execute disables three HUD buttons
 * and starts an additive load of "ChestInventory". When the load is reported, the handler checks
 * for exactly one ChestInventorySceneView, switches to vault music and sounds, and sets up the
 * scene camera. It then creates and registers a ChestInventorySceneController, shows the owned
 * chests, connects gem updates to the controller, and finally calls the optional
 * onCompleteHandler.
 */
using System;
using System.Collections.Generic;
using AppSceneManagement;
using DIFramework;
using Inventory;
using Player;
using Sounds;
using UI.Hud;
using UnityEngine;
using UnityEngine.UI;

namespace ChestInventory.Commands
{
    public class ShowChestInventorySceneCMD
    {
        private const string CHEST_INVENTORY_CAM_NAME = "ChestInventoryCamera";

        private Action onCompleteHandler;

        private AppSceneController appSceneController;
        private InventoryModel playerInventoryModel;
        /// <summary>
        /// Filled by SetupCameras through its out parameter and handed to the scene controller.
        /// </summary>
        private List<Camera> disabledCameras;

        public ShowChestInventorySceneCMD(Action onCompleteHandler = null)
        {
            this.onCompleteHandler = onCompleteHandler;
            appSceneController = AppContext.Instance.DependencyContainer.GetRegisteredInstance<AppSceneController>();
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
        }

        public void Execute()
        {
            HudUIController hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
            // Nothing in this class makes these buttons interactable again.
            hudUIController.HudUIView.VaultButton.interactable = false;
            hudUIController.HudUIView.MapVaultButton.interactable = false;
            hudUIController.HudUIView.MapCardCollectionButton.interactable = false;
            // Subscribed before the load starts, so the load event cannot be missed.
            appSceneController.AdditiveSceneLoaded += onAdditiveSceneLoaded;
            appSceneController.LoadSceneAdditiveAsync("ChestInventory");
        }

        private void onAdditiveSceneLoaded(AdditiveAppSceneRoot additiveAppSceneRoot)
        {
            // Unsubscribed first, so later additive loads do not run this setup again.
            appSceneController.AdditiveSceneLoaded -= onAdditiveSceneLoaded;

            ChestInventorySceneView[] allChestInventorySceneViews = UnityEngine.Object.FindObjectsOfType<ChestInventorySceneView>();
            // Throws if the loaded scene has no ChestInventorySceneView, or more than one.
            if (allChestInventorySceneViews.Length != 1)
            {
                throw new Exception("ChestInventoryScene must contain exactly one ChestInventorySceneView GameObject.");
            }

            SoundController.PlayVaultMusic();
            SoundController.ActivateSoundGroup(SoundGroup.Vault);

            Camera chestInventoryCamera;
            AdditiveScene.SetupAdditiveSceneCamerasCMD.SetupCameras(CHEST_INVENTORY_CAM_NAME, CHEST_INVENTORY_CAM_NAME, out disabledCameras, out chestInventoryCamera);
            ChestInventorySceneController chestInventorySceneController = new ChestInventorySceneController(allChestInventorySceneViews[0], disabledCameras);
            // Registered in the container so other code can resolve this controller.
            AppContext.Instance.DependencyContainer.RegisterInstance<ChestInventorySceneController>(chestInventorySceneController);
            chestInventorySceneController.ShowPlayerOwnedChestsByRarityType();

            playerInventoryModel.GemsCurrencyAmountUpdated += chestInventorySceneController.OnGemsUpdated;

            if (onCompleteHandler != null)
            {
                // Runs only after the scene controller exists and has shown the chests.
                onCompleteHandler();
            }
        }
    }
}
