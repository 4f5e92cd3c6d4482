/*
 * Plays one result particle effect. Awake caches the child particle systems and hides the object;
 * Play shows it, restarts every system from clear, optionally shakes a camera after a delay, and
 * hides the object again after TotalDurationSec.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using DG.Tweening;
using UnityEngine;

namespace Transmute
{
    public class ForgeResultParticlesView : MonoBehaviour
    {
        [SerializeField]
        private float TotalDurationSec;
        [SerializeField]
        private Camera CamToShake;

        public Rarity.RarityType RarityType;
        public float ForcedWaitTimeSec;
        public float CameraShakeDelaySec;
        public float CamShakeDurationSec;
        public float CamShakeStrength;

        private ParticleSystem[] particleSystems;

        private void Awake()
        {
            particleSystems = GetComponentsInChildren<ParticleSystem>();
            gameObject.SetActive(false);
        }

        public void Play()
        {
            gameObject.SetActive(true);
            for (int i = 0; i < particleSystems.Length; i++)
            {
                particleSystems[i].Clear();
                particleSystems[i].Play();
            }

            // The shake runs only with a camera assigned and a strength above zero.
            if(CamToShake != null && CamShakeStrength > 0.0f )
            {
                CamToShake.transform.DOShakePosition(CamShakeDurationSec, CamShakeStrength).SetDelay(CameraShakeDelaySec);
            }
            StartCoroutine(disableAfterDelay());
        }

        private IEnumerator disableAfterDelay()
        {
            yield return new WaitForSeconds(TotalDurationSec);
            gameObject.SetActive(false);
        }
    }
}
