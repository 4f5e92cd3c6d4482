using UnityEngine;

namespace CardCollection
{
    /// <summary>
    /// Sets the camera field of view based on the device aspect ratio.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CardCollectionCameraFOV : MonoBehaviour
    {
        /// <summary>
        /// Polling interval in seconds; the aspect ratio is read at most this often rather than
        /// every frame.
        /// </summary>
        private const float UPDATE_FREQ_SEC = 0.3f;
        private const float MIN_RATIO = 1.3333334f; // 4:3.
        private const float MAX_RATIO = 1.7777778f; // 16:9
        private const float FOV_AT_MIN_RATIO = 60;
        private const float FOV_AT_MAX_RATIO = 46;
        private float referenceRatiosDeltaRecip;
        private float prevRatio;
        private float updateTimeElapsed;
        private Camera mainCamera;

        private void Awake()
        {
            referenceRatiosDeltaRecip = 1 / (MAX_RATIO - MIN_RATIO);
            mainCamera = GetComponent<Camera>();
        }

        private void Update()
        {
            updateTimeElapsed += Time.deltaTime; // To save lots of updates, we wait a short time between checks.

            if (updateTimeElapsed < UPDATE_FREQ_SEC)
            {
                return;
            }

            updateTimeElapsed = 0;
            
            float ratio = (Screen.width / (float)Screen.height); // Aspect ratio.

            // prevRatio keeps the raw, unclamped ratio, so a change between two ratios that are
            // both outside the range still recomputes to the same clamped FOV.
            if (ratio == prevRatio) // No change? No more calculations.
                return;

            prevRatio = ratio;

            if (ratio > MAX_RATIO)
                ratio = MAX_RATIO;
            if (ratio < MIN_RATIO)
                ratio = MIN_RATIO;
            
            // Normalised position between 4:3 and 16:9, from 0 to 1. Example: a ratio of 1.5555
            // gives about 0.5, so the FOV is about 53.
            float refVal = (ratio - MIN_RATIO) * referenceRatiosDeltaRecip;
            // Wider screens get a narrower vertical FOV, running from 60 at 4:3 down to 46 at
            // 16:9.
            float fov = FOV_AT_MIN_RATIO + refVal * (FOV_AT_MAX_RATIO - FOV_AT_MIN_RATIO);
            mainCamera.fieldOfView = fov;
        }
    }
}
