/*
 * Per-guildian component that packs bar state into one Color32 for GuildianBarsShaderController:
 * red holds health, green holds progress, blue shows the progress bar and alpha shows the health
 * bar. Each setter ignores unchanged values, stores the new one and marks the view dirty. It
 * raises Updated only on the first change since the controller last copied the pixel. OnDestroy
 * raises Destroyed so the controller can free the slot.
 */
using System;
using UnityEngine;

namespace World.Zones.Guildians
{
    [RequireComponent(typeof(GuildianAnimator))]
    public class GuildianBarsShaderView : MonoBehaviour
    {
        public event Action Updated;
        public event Action<GuildianBarsShaderView> Destroyed;

        public GuildianAnimator GuildianAnimator
        {
            get
            {
                if (_guildianAnimator == null)
                {
                    _guildianAnimator = GetComponent<GuildianAnimator>();
                }
                return _guildianAnimator;
            }
        }

        public RectTransform RectTransform
        {
            // Returns null when the object has a plain Transform rather than a RectTransform.
            get { return transform as RectTransform; }
        }

        public Color32 ShaderPixelData = new Color32(0, 0, 0, 0);

        public float NormalizedHealth
        {
            get { return _normalizedHealth; }
            set
            {
                var normalizedHealth = value;
                // The value is clamped to 0..1 before the comparison, so an out-of-range value
                // that clamps to the current one causes no update.
                if (normalizedHealth < 0) normalizedHealth = 0;
                else if (normalizedHealth > 1) normalizedHealth = 1;
                
                if (normalizedHealth == _normalizedHealth)
                    return;

                _normalizedHealth = normalizedHealth;

                // The value is truncated to a byte: 0.5 gives 127.5, which is stored as 127, and 1
                // gives 255.
                ShaderPixelData.r = (byte)(_normalizedHealth * 255);
                dispatchUpdateIfNewlyDirty();
            }
        }

        public float NormalizedProgress
        {
            get { return _normalizedProgress; }
            set
            {
                var normalizedProgress = value;
                if (normalizedProgress < 0) normalizedProgress = 0;
                else if (normalizedProgress > 1) normalizedProgress = 1;

                if (normalizedProgress == _normalizedProgress)
                    return;
                
                _normalizedProgress = normalizedProgress;

                ShaderPixelData.g = (byte)(_normalizedProgress * 255);
                dispatchUpdateIfNewlyDirty();
            }
        }

        public bool IsProgressVisible
        {
            get { return _isProgressVisible; }
            set
            {
                if (value == _isProgressVisible)
                    return;

                _isProgressVisible = value;

                // Visibility flags are stored as 0 or 255, meaning fully off or fully on.
                ShaderPixelData.b = !_isProgressVisible ? (byte)0 : (byte)255;
                dispatchUpdateIfNewlyDirty();
            }
        }

        public bool IsHealthBarVisible
        {
            get { return _isHealthBarVisible; }
            set
            {
                if (value == _isHealthBarVisible)
                    return;

                _isHealthBarVisible = value;

                ShaderPixelData.a = !_isHealthBarVisible ? (byte)0 : (byte)255;
                dispatchUpdateIfNewlyDirty();
            }
        }

        /// <summary>
        /// IsRegistered is set and cleared by the controller and guards against registering the
        /// same view twice.
        /// </summary>
        [HideInInspector] public bool IsDirty;
        [HideInInspector] public bool IsRegistered;

        private GuildianAnimator _guildianAnimator;
        private float _normalizedHealth;
        private float _normalizedProgress;
        private bool _isProgressVisible;
        private bool _isHealthBarVisible;
        
        private void dispatchUpdateIfNewlyDirty()
        {
            // Once the view is dirty, later changes only overwrite ShaderPixelData; the controller
            // clears IsDirty when it copies the pixel, which lets Updated fire again.
            if (!IsDirty)
            {
                IsDirty = true;

                if (Updated != null)
                    Updated();
            }
        }

        private void OnDestroy()
        {
           if (Destroyed != null)
                Destroyed(this);
        }
    }
}
