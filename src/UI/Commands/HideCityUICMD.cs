/*
 * Closes the city view. When the controller has no zone camera recorded, it only unloads unused
 * assets. If the game is paused, it re-enables the zone camera and closes instantly. Otherwise it
 * disables input and slides the city UI camera out over 0.5 s, re-enabling the zone camera after
 * 0.25 s. When the slide ends, it hides the view, tweens the main camera back to its saved
 * position and restores raycasters, music and the full HUD. Input returns and the completion
 * callback runs when that camera tween ends.
 */
using DG.Tweening;

using DIFramework;

using Sounds;

using TouchToMoveCam;

using UI.City;
using UI.Hud;
using UI.WorldMap;

using UnityEngine;
using UnityEngine.EventSystems;

using CoRoutine;

using System.Collections;

namespace UI.Commands
{
    public class HideCityUICMD
    {
        private CityUIController cityUIController;
        private System.Action onCompleteHandler;
        private EventSystem currentEventSystem;

        private const float HIDE_TWEEN_TIME_SEC = 0.5f;
        private const float CAM_RETURN_TWEEN_TIME_SEC = 0.3f;

        /// <summary>
        /// The city UI camera's end position, shared by the tween and the instant close.
        /// </summary>
        private readonly Vector3 HIDE_TWEEN_END_LOCAL_POS = new Vector3(4f, 1.78f, 0f);
        private Tween hideTween, cameraReturnTween;

        private CoRoutineRunner coRoutineRunner;

        private HudUIController hudUIController;

        private bool gamePaused;


        public HideCityUICMD(CityUIController cityUIController, bool gamePaused, System.Action onCompleteHandler)
        {
            this.cityUIController = cityUIController;
            this.onCompleteHandler = onCompleteHandler;
            this.gamePaused = gamePaused;

            this.coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
            this.hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
        }

        public void Execute()
        {
            if (cityUIController.CurrentZoneCamera != null)
            {
                if(gamePaused)
                {
                    // The zone camera is restored and cleared before the instant close. In this
                    // path the callback inside NoAnimationCloseCity runs before the HUD is
                    // restored.
                    cityUIController.CurrentZoneCamera.enabled = true;
                    cityUIController.CurrentZoneCamera = null;
                    NoAnimationCloseCity();
                    hudUIController.SetFullHudUI();
                    Resources.UnloadUnusedAssets();
                    return;
                }
                // The current event system is kept so the same instance can be re-enabled when the
                // camera return ends, blocking input for about 0.5 + 0.3 s.
                currentEventSystem = EventSystem.current;
                currentEventSystem.enabled = false;

                hideTween = cityUIController.CityUIView.CityUICamera.transform.DOLocalMove(HIDE_TWEEN_END_LOCAL_POS, HIDE_TWEEN_TIME_SEC);
                hideTween.SetEase(Ease.InCubic);
                hideTween.OnComplete(onHideTweenCompleted);

                // The zone camera comes back at 0.25 s, halfway through the 0.5 s slide, while the
                // city UI is still moving out.
                coRoutineRunner.StartCoroutine(enableZoneRenderingAfterDelay());
            }
            // Assets are unloaded on every path, including when no zone camera is recorded.
            Resources.UnloadUnusedAssets();
        }

        private IEnumerator enableZoneRenderingAfterDelay()
        {
            yield return new WaitForSeconds(0.25f);

            cityUIController.CurrentZoneCamera.enabled = true;
            cityUIController.CurrentZoneCamera = null;
        }

        private void onHideTweenCompleted()
        {
            cityUIController.CityUIView.gameObject.SetActive(false);

            Camera mainCam = GameObject.FindObjectOfType<TouchToMoveCamera>().Camera;
            // The main camera moves in world space to the position the controller saved.
            cameraReturnTween = mainCam.transform.DOMove(cityUIController.OriginalCameraPosition, CAM_RETURN_TWEEN_TIME_SEC);
            cameraReturnTween.SetEase(Ease.InOutCubic);
            cameraReturnTween.OnComplete(onCamReturnTweenCompleted);

            ReEnableRaycasters();
            SetupMusic();

            hudUIController.SetFullHudUI();
        }

        private void onCamReturnTweenCompleted()
        {
            // This is the only place the animated path re-enables input, and it does so before the
            // caller is notified.
            currentEventSystem.enabled = true;

            onCompleteHandler.Invoke();
        }

        private void ReEnableRaycasters()
        {
            // Raycasters listed by the controller are switched back on, and the list is then
            // cleared.
            for(int i = 0; i < cityUIController.DisabledZoneCanvasRaycasters.Length; i++)
            {
                cityUIController.DisabledZoneCanvasRaycasters[i].enabled = true;
            }
            cityUIController.DisabledZoneCanvasRaycasters = null;
        }

        private void SetupMusic()
        {
            SoundController.StopMusic();
            SoundController.DeactivateSoundGroup(SoundGroup.City);

            // Don't reactivate zone sound group if world map view is enabled
            if (!AppContext.Container.HasRegisteredInstance<WorldMapUIController>()
                || AppContext.Container.GetRegisteredInstance<WorldMapUIController>().IsViewVisible == false)
            {
                SoundController.ActivateSoundGroup(SoundGroup.Zone);
            }
        }

        private void NoAnimationCloseCity()
        {
            // Snaps the camera to the same end position the tween would reach.
            cityUIController.CityUIView.CityUICamera.transform.localPosition = HIDE_TWEEN_END_LOCAL_POS;
            cityUIController.CityUIView.gameObject.SetActive(false);

            Camera mainCam = GameObject.FindObjectOfType<TouchToMoveCamera>().Camera;
            // This assigns localPosition, whereas the animated path tweens the world position.
            mainCam.transform.localPosition = cityUIController.OriginalCameraPosition;

            ReEnableRaycasters();
            SetupMusic();

            // The paused path never disabled the event system, so the callback runs without
            // restoring it.
            onCompleteHandler.Invoke();
        }
    }
}
