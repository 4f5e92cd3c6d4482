/*
 * Unity view for the star-points panel that owns its canvas, particles, content, buttons and
 * background. Awake hides everything and stores the background color. Showing scales the canvas on
 * X from 0 to 1 and turns the content on only when that tween ends. Hiding turns the content off
 * at once, shrinks the canvas, then turns off the canvas and the particles. The apply flash tints
 * the background blue and back, then runs an optional callback.
 */
namespace GuildianRuins.Monolith.StarPoints
{
    using UnityEngine;
    using UnityEngine.UI;
    using Ascension;
    using System;
    using DG.Tweening;
    using Currency;
    using Localization;

    public class MonolithStarPointsView : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of each show or hide scale tween.
        /// </summary>
        private const float SHOW_AND_HIDE_TWEEN_SEC = 0.3f;
        /// <summary>
        /// Length of each half of the apply flash, so the whole flash takes twice this.
        /// </summary>
        private const float APPLY_STATS_TWEEN_SEC = 0.1f;
        public Canvas                 StarPointsCanvas;
        public ParticleSystem         ParticleSystem;
        public RectTransform          ContentContainer;
        public StarStatListView       StarStatListView;
        public Button                 CancelStarStatsButton;
        public Button                 ApplyStarStatsButton;
        public AscensionView          AscensionView;

        [SerializeField]
        LocalizedTextBase             TitleLocalizedText;
        [SerializeField]
        private Image                 bgImage;

        private Color                 initialBGImageColor;
        private Color                 applyStatsColor;


        private void Awake()
        {
            StarPointsCanvas.gameObject.SetActive(false);
            ParticleSystem.gameObject.SetActive(false);
            ContentContainer.gameObject.SetActive(false);

            initialBGImageColor = bgImage.color;
            // The blue flash color takes the alpha of the original background, so only the hue
            // changes.
            applyStatsColor = new Color32(0, 149, 255, 255);
            applyStatsColor.a = initialBGImageColor.a;
        }

        public void SetRemainingStarsCount(int remainingStarPoints, int totalStarPoints)
        {
            // Fills the title with the star-point glyph followed by remaining over total, for
            // example 7/20.
            TitleLocalizedText.UpdateSingleReplacement(CurrencyConstants.GetCurrencyDataByCode("SP").GetFormattedGlyph()
                                                       + " " + remainingStarPoints + "/" + totalStarPoints);
        }

        public void PlayApplyStatsColorTween(Action onCompleteHandler = null)
        {
            // The return tween starts only when the first completes, and the callback runs after
            // both.
            bgImage.DOColor(applyStatsColor, APPLY_STATS_TWEEN_SEC).OnComplete(delegate ()
            {
                bgImage.DOColor(initialBGImageColor, APPLY_STATS_TWEEN_SEC).OnComplete(delegate()
                {
                    if (onCompleteHandler != null)
                    {
                        onCompleteHandler();
                    }
                });
            });
        }

        public void PlayShowTween()
        {
            // Each show starts from the original background color.
            bgImage.color = initialBGImageColor;

            ParticleSystem.gameObject.SetActive(true);

            StarPointsCanvas.gameObject.SetActive(true);
            // The canvas starts collapsed on X, and the content stays hidden until the scale-up
            // completes.
            StarPointsCanvas.transform.localScale = new Vector3(0f, 1f, 1f);

            StarPointsCanvas.transform.DOScaleX(1f, SHOW_AND_HIDE_TWEEN_SEC).SetEase(Ease.OutCubic).OnComplete(onShowTweenCompleted);
        }

        void onShowTweenCompleted()
        {
            ContentContainer.gameObject.SetActive(true);
        }

        public void PlayHideTween()
        {
            // The content goes away before the shrink starts; the canvas and particles are turned
            // off in onHideTweenCompleted.
            ContentContainer.gameObject.SetActive(false);
            StarPointsCanvas.transform.DOScaleX(0.0f, SHOW_AND_HIDE_TWEEN_SEC).SetEase(Ease.InCubic).OnComplete(onHideTweenCompleted);
        }

        private void onHideTweenCompleted()
        {
            ParticleSystem.gameObject.SetActive(false);
            StarPointsCanvas.gameObject.SetActive(false);
        }
    }
}
