/*
 * Opens the transmute screen by disabling the HUD transmute button and loading the Transmute scene
 * additively. Once the scene loads, it creates and registers a TransmuteSceneController for the
 * scene's single TransmuteSceneView, starts forge audio and turns off other cameras. The disabled
 * cameras are stored on the controller so CloseTransmuteSceneCMD can re-enable them, and the scene
 * becomes the active scene a frame later.
 */
using AppSceneManagement;
using CoRoutine;
using DIFramework;
using Sounds;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UI.Hud;

namespace Transmute.Commands
{
    public class ShowTransmuteSceneCMD
    {
        public ShowTransmuteSceneCMD()
        {
            appSceneController = AppContext.Container.GetRegisteredInstance<AppSceneController>();
            coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
        }

        public void Execute()
        {
            HudUIController hudController = AppContext.Container.GetRegisteredInstance<HudUIController>();
            // The button stays non-interactable until CloseTransmuteSceneCMD re-enables it, so the
            // screen cannot be opened twice from the HUD.
            hudController.HudUIView.TransmuteButton.interactable = false;
            appSceneController.AdditiveSceneLoaded += onAdditiveSceneLoaded;
            appSceneController.LoadSceneAdditiveAsync("Transmute");
        }

        private void onAdditiveSceneLoaded(AdditiveAppSceneRoot additiveAppSceneRoot)
        {
            // Unsubscribing at once keeps later additive loads from re-running this setup.
            appSceneController.AdditiveSceneLoaded -= onAdditiveSceneLoaded;
            TransmuteSceneView[] instances = GameObject.FindObjectsOfType<TransmuteSceneView>();
            // Zero or several views stop setup with an exception, before any audio or controller
            // changes.
            if (instances.Length != 1)
            {
                throw new Exception("TranmuteScene must contain exactly one TransmuteSceneView GameObject.");
            }

            SoundController.PlayForgeMusic();
            SoundController.ActivateSoundGroup(SoundGroup.Forge);
            TransmuteSceneView transmuteSceneView = GameObject.FindObjectOfType<TransmuteSceneView>();
            TransmuteSceneController transmuteController = new TransmuteSceneController(transmuteSceneView);
            // Registering the controller lets CloseTransmuteSceneCMD retrieve it later.
            AppContext.Container.RegisterInstance(transmuteController);
            transmuteController.ShowView();

            Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
            List<Camera> disabledCameras = new List<Camera>();
            for ( int i = 0; i < cameras.Length; i++ )
            {
                // Only enabled cameras on active objects, other than the scene's own camera, are disabled
                // and recorded so they can be restored on close.
                if ( cameras[i] != transmuteSceneView.MainCamera && cameras[i].gameObject.activeSelf && cameras[i].enabled )
                {
                    disabledCameras.Add(cameras[i]);
                    cameras[i].enabled = false;
                }
            }
            transmuteController.DisabledCameras = disabledCameras;

            coRoutineRunner.StartCoroutine(activateSceneAfterDelay());
        }

        private IEnumerator activateSceneAfterDelay()
        {
            // Waits one frame before making Transmute the active scene.
            yield return null;
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("Transmute"));
        }

        private AppSceneController appSceneController;
        private CoRoutineRunner coRoutineRunner;
        private List<Camera> disabledCameras;
    }
}
