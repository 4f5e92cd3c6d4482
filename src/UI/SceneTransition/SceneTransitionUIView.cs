/*
 * Plays the colour tweens for the scene-transition overlay with DOTween and reports when each one
 * ends. Fade-in runs from fadeOutDestColor to fadeInDestColor and turns on the input blocker.
 * Fade-out runs the other way and turns the blocker off before raising its event, so input stays
 * blocked from the start of fade-in until fade-out ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace UI.SceneTransition
{
	public class SceneTransitionUIView : MonoBehaviour
	{
        public const string VIEW_PREFAB_NAME = "SceneTransitionUIView";
        public const string RENDER_LAYER = "SceneTransition";

        public event System.Action FadeInCompleted;
        public event System.Action FadeOutCompleted;
        
        [SerializeField] Color fadeOutDestColor, fadeInDestColor;
        [SerializeField] UnityEngine.UI.Image BGImage;
        [SerializeField] Graphic Blocker;

        public void PlayFadeInTween(float fadeTimeSec)
        {
            Blocker.gameObject.SetActive(true);

            // Each tween first snaps to its start colour, so it always covers the full range even
            // if the previous tween was cut short.
            BGImage.color = fadeOutDestColor;
            BGImage.DOColor(fadeInDestColor, fadeTimeSec).OnComplete(() => { onFadeInCompleted(); }).SetEase(Ease.InQuint);
        }

        private void onFadeInCompleted()
        {
            if (FadeInCompleted != null)
            {
                FadeInCompleted();
            }
        }

        public void PlayFadeOutTween(float fadeTimeSec)
        {
            BGImage.color = fadeInDestColor;
            BGImage.DOColor(fadeOutDestColor, fadeTimeSec).OnComplete(() => { onFadeOutCompleted(); }).SetEase(Ease.InOutQuint);
        }

        private void onFadeOutCompleted()
        {
            // The blocker is turned off before listeners run, so a listener that deactivates the
            // view still finds input unblocked.
            Blocker.gameObject.SetActive(false);
            if (FadeOutCompleted != null)
            {
                FadeOutCompleted();
            }
        }
    }
}
