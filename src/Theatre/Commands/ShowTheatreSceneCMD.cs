/*
 * Opens the Theatre as an additive scene. Execute disables the HUD ad button, subscribes to the
 * load event and starts an async load. When the load finishes, the handler checks that exactly one
 * TheatreSceneView exists, then registers and shows a new TheatreSceneController. It disables
 * every other enabled camera and stores them on the controller for CloseTheatreSceneCMD to
 * restore. A coroutine makes "Theatre" the active scene one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DIFramework;
using UI;
using UI.Hud;
using UnityEngine;
using AppSceneManagement;
using UnityEngine.SceneManagement;

namespace Theatre.Commands
{
    public class ShowTheatreSceneCMD
    {
        private AppSceneController appSceneController;
        private CoRoutine.CoRoutineRunner coRoutineRunner;

        public ShowTheatreSceneCMD()
        {
            appSceneController = AppContext.Container.GetRegisteredInstance<AppSceneController>();
            coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutine.CoRoutineRunner>();
        }

        public void Execute()
        {
            HudUIController hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
            // Blocks reopening while the Theatre is open; CloseTheatreSceneCMD sets it back.
            hudUIController.HudUIView.AdWatchAndBuffButton.AddWatchButton.interactable = false;

            // Subscribing before the load starts makes sure the completion event is not missed.
            appSceneController.AdditiveSceneLoaded += onAdditiveSceneLoaded;
            appSceneController.LoadSceneAdditiveAsync("Theatre");
        }

        private void onAdditiveSceneLoaded(AdditiveAppSceneRoot additiveAppSceneRoot)
        {
            // Unsubscribing first makes this a one-shot handler, so later additive loads do not
            // run it again.
            appSceneController.AdditiveSceneLoaded -= onAdditiveSceneLoaded;

            TheatreSceneView[] runtimeTheatreSceneViews = GameObject.FindObjectsOfType<TheatreSceneView>();
            // Zero views or more than one view throws, because the controller needs a single view.
            if (runtimeTheatreSceneViews.Length != 1)
            {
                throw new System.Exception("Theatre must contain exactly one TheatreSceneView GameObject.");
            }

            TheatreSceneView theatreSceneView = runtimeTheatreSceneViews[0];

            TheatreSceneController theatreSceneController = new TheatreSceneController(theatreSceneView);
            // Registered so CloseTheatreSceneCMD and other code can resolve it from the container.
            AppContext.Container.RegisterInstance(theatreSceneController);
            theatreSceneController.ShowView();

            // We should disable all Unity cameras except the theatre's one.
            // Otherwise, multiple GameObjects with cameras are going to get double rendered.
            Camera[] allCamerasOnScene = GameObject.FindObjectsOfType<Camera>();
            List<Camera> disabledCamerasList = new List<Camera>();

            for (int i = 0; i < allCamerasOnScene.Length; ++i)
            {
                // Only enabled cameras on active objects are recorded, so closing the theatre re-enables
                // just those it switched off.
                if (allCamerasOnScene[i] != theatreSceneView.MainCamera && allCamerasOnScene[i].gameObject.activeSelf && allCamerasOnScene[i].enabled)
                {
                    disabledCamerasList.Add(allCamerasOnScene[i]);
                    allCamerasOnScene[i].enabled = false;
                }
            }

            // Handed to the controller so the close command can re-enable exactly these cameras.
            theatreSceneController.DisabledCameras = disabledCamerasList;

            coRoutineRunner.StartCoroutine(activateSceneAfterDelay());
        }

        private IEnumerator activateSceneAfterDelay()
        {
            // Waits one frame before making Theatre the active scene.
            yield return null;
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("Theatre"));
        }
    }
}
