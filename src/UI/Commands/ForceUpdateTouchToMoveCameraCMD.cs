/*
 * A command that makes the scene cameras redraw over the next frames. It disables every camera for
 * one frame and then restores each camera's previous enabled state. It then shifts the
 * TouchToMoveCamera's camera one unit along x, renders, waits a frame, moves it back and renders
 * again. Execute returns at once, and the work runs on the shared coroutine runner.
 */
using System.Collections;

using CoRoutine;

using DIFramework;

using TouchToMoveCam;

using UnityEngine;

namespace UI.Commands
{
    public class ForceUpdateTouchToMoveCameraCMD
    {
        private CoRoutineRunner coRoutineRunner;

        public ForceUpdateTouchToMoveCameraCMD()
        {
            coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
        }

        public void Execute()
        {
            coRoutineRunner.StartCoroutine(DelayBeforeExecute());
        }

        private IEnumerator DelayBeforeExecute()
        {
            // Get all cameras
            TouchToMoveCamera touchToMoveCamera = GameObject.FindObjectOfType<TouchToMoveCamera>();
            // The camera list is captured once, so cameras created during the wait are not
            // affected.
            Camera[] cameras = GameObject.FindObjectsOfType<Camera>();

            // Disable all cameras for one frame
            bool[] previousCamStates = new bool[cameras.Length];
            for (int i = 0; i < cameras.Length; i++)
            {
                // The state is saved per index, so cameras that were already disabled stay
                // disabled after the restore.
                previousCamStates[i] = cameras[i].enabled;
                cameras[i].enabled = false;
            }

            yield return new WaitForEndOfFrame();

            // Re-enable cameras
            for (int i = 0; i < cameras.Length; i++)
            {
                cameras[i].enabled = previousCamStates[i];
            }

            // Move cam to make it update position
            Vector3 currentCamPos = touchToMoveCamera.Camera.transform.position;
            // The net movement is zero: +1 now and −1 after the next frame, applied to the same
            // copied vector.
            currentCamPos.x += 1;
            touchToMoveCamera.Camera.transform.position = currentCamPos;
            // Render draws the camera immediately instead of waiting for the normal render pass.
            touchToMoveCamera.Camera.Render();

            yield return new WaitForEndOfFrame();

            // Move cam back to update position
            currentCamPos.x -= 1;
            // The stored vector is written back, so any camera movement made during the
            // intervening frame is overwritten.
            touchToMoveCamera.Camera.transform.position = currentCamPos;
            touchToMoveCamera.Camera.Render();
        }
    }
}
