/*
 * Opens the card collection as an additive scene on top of the current one. Execute disables the
 * HUD's transmute button and starts the async load. When AdditiveSceneLoaded fires, the handler
 * unsubscribes, finds the single CardCollectionSceneView, creates and registers a
 * CardCollectionSceneController, and turns off the other enabled cameras, recording them for
 * CloseCardCollectionSceneCMD. It then shows the view and makes the scene active one frame later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using AppSceneManagement;
using System.Collections.Generic;
using CoRoutine;
using UI.Hud;
using DIFramework;
using System.Collections;

namespace CardCollection.Commands
{
    public class ShowCardCollectionSceneCMD
    {
        private AppSceneController appSceneController;
        private CoRoutineRunner coRoutineRunner;

        private List<Camera> disabledCameras;

        public ShowCardCollectionSceneCMD()
        {
            appSceneController = AppContext.Container.GetRegisteredInstance<AppSceneController>();
            coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
        }

        public void Execute()
        {
            HudUIController playerUI = AppContext.Container.GetRegisteredInstance<HudUIController>();
            playerUI.HudUIView.TransmuteButton.interactable = false;

            // Subscribing before the load starts means the load-completed event cannot be missed.
            appSceneController.AdditiveSceneLoaded += onAdditiveSceneLoaded;
            appSceneController.LoadSceneAdditiveAsync("CardCollection");
        }

        private void onAdditiveSceneLoaded(AdditiveAppSceneRoot additiveAppSceneRoot)
        {
            // Unsubscribing at once means this handler runs for a single load event only.
            appSceneController.AdditiveSceneLoaded -= onAdditiveSceneLoaded;

            CardCollectionSceneView[] cardCollectionViews = Object.FindObjectsOfType<CardCollectionSceneView>();

            // With zero views or several views there is no single view to drive, so the handler
            // throws instead of picking one.
            if (cardCollectionViews.Length != 1)
            {
                throw new System.Exception("TranmuteScene must contain exactly one TransmuteSceneView GameObject.");
            }

            CardCollectionSceneView cardCollectionView = cardCollectionViews[0];

            CardCollectionSceneController cardCollectionSceneController = new CardCollectionSceneController(cardCollectionView);

            // Registered in the container, which is where CloseCardCollectionSceneCMD fetches it
            // later.
            AppContext.Container.RegisterInstance(cardCollectionSceneController);

            Camera[] primaryCameras = Object.FindObjectsOfType<Camera>();
            List<Camera> camerasToDisable = new List<Camera>();

            //disable all active cameras other than the card collection's main camera
            for (int i = 0; i < primaryCameras.Length; i++)
            {
                // Only enabled cameras on active GameObjects are disabled and recorded, so closing the
                // scene re-enables just those.
                if (primaryCameras[i] != cardCollectionView.MainCamera && primaryCameras[i].gameObject.activeSelf && primaryCameras[i].enabled)
                {
                    camerasToDisable.Add(primaryCameras[i]);
                    primaryCameras[i].enabled = false;
                }
            }

            // The list is handed to the controller, and CloseCardCollectionSceneCMD reads it from
            // there.
            cardCollectionSceneController.DisabledCameras = camerasToDisable;

            cardCollectionSceneController.ShowView();

            //wait one frame before making the scene active
            coRoutineRunner.StartCoroutine(activateSceneAfterDelay());
        }

        private IEnumerator activateSceneAfterDelay()
        {
            yield return null;

            // The scene is looked up by the same name that was passed to LoadSceneAdditiveAsync;
            // making it the active scene decides where newly created objects go.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("CardCollection"));
        }
    }
}
