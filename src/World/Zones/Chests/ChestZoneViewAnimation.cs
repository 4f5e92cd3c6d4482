/*
 * Plays a chest's particle effects. Both particle objects start inactive, and impact particles
 * play when their object is activated. The destroy effect activates its particles, hides the chest
 * mesh and destroys the GameObject once the destroy particles' main duration has elapsed.
 */
using System.Collections;
using Inventory.Chests;
using UnityEngine;

namespace World.Zones.Chests
{
    [RequireComponent(typeof(ChestView))]
    [RequireComponent(typeof(MeshRenderer))]
    public class ChestZoneViewAnimation : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem impactParticles;

        [SerializeField]
        private ParticleSystem onDestroyParticles;

        private void Awake()
        {
            impactParticles.gameObject.SetActive(false);
            onDestroyParticles.gameObject.SetActive(false);
        }

        public void PlayImpactParticles()
        {
            impactParticles.gameObject.SetActive(true);
        }

        public void PlayParticlesAndDestroy()
        {
            onDestroyParticles.gameObject.SetActive(true);
            GetComponent<MeshRenderer>().enabled = false;

            StartCoroutine(destroyAfterDelay());
        }

        private IEnumerator destroyAfterDelay()
        {
            yield return new WaitForSeconds(onDestroyParticles.main.duration);
            Destroy(gameObject);
        }
    }
}
