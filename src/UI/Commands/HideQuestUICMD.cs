/*
 * Returns from the quest view. It restores the full HUD first. If a TouchToMoveCamera exists, it
 * blocks input through the current event system while the main camera tweens back to the quest
 * controller's saved position over 0.3 s. Input is re-enabled by a coroutine wait of the same
 * length, not by a tween callback, and without a camera only the HUD changes.
 */
using DIFramework;

using CoRoutine;

using UI.Hud;
using UI.Quests;

using DG.Tweening;

using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;

using TouchToMoveCam;

namespace UI.Commands
{
    public class HideQuestUICMD
    {
        private const float CAM_RETURN_TWEEN_TIME_SEC = 0.3f;

        private QuestUIController questUIController;
        private CoRoutineRunner coRoutineRunner;
        private HudUIController hudUIController;
        private EventSystem currentEventSystem;
        private Tweener cameraReturnTween;

        

        public HideQuestUICMD(QuestUIController questUIController)
        {
            this.questUIController = questUIController;

            this.coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
            this.hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
        }

        public void Execute()
        {
            hudUIController.SetFullHudUI();
            TouchToMoveCamera touchToMoveCamera = GameObject.FindObjectOfType<TouchToMoveCamera>();
            if (touchToMoveCamera != null)
            {
                currentEventSystem = EventSystem.current;
                currentEventSystem.enabled = false;
                Camera mainCam = touchToMoveCamera.Camera;
                cameraReturnTween = mainCam.transform.DOMove(questUIController.OriginalCameraPosition, CAM_RETURN_TWEEN_TIME_SEC);
                cameraReturnTween.SetEase(Ease.InOutCubic);
                coRoutineRunner.StartCoroutine(onCamReturnTweenCompleted());
            }
        }

        private IEnumerator onCamReturnTweenCompleted()
        {
            // The wait matches the tween duration, so input comes back when the camera should have
            // arrived.
            yield return new WaitForSeconds(CAM_RETURN_TWEEN_TIME_SEC);
            currentEventSystem.enabled = true;
        }
    }
}
