/*
 * Builds and animates the guildian nav panel. AddListView clones a hidden template row under the
 * template's own parent and fills it from a model. The show and hide tweens stretch the panel
 * along X and keep its content hidden while the scale changes. The view also writes the remaining
 * star points, prefixed with the SP glyph, into a localized label.
 */
using Currency;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Inventory.Guildians;
using Localization;
using System;
using TMPro;
using UnityEngine;

namespace GuildianRuins.Nav
{
    public class GuildianNavListView : MonoBehaviour
    {
        const float SHOW_TWEEN_SEC = 0.35f;
        const float HIDE_TWEEN_SEC = 0.2f;

        [SerializeField] GuildianNavListElemView navListElemViewRef = default;
        [SerializeField] RectTransform contentContainer = default;
        [SerializeField] LocalizedTextBase starPointsRemainingLocalizedText = default;

        void Awake()
        {
            // The template stays in the layout only as an inactive source for clones.
            navListElemViewRef.gameObject.SetActive(false);
            contentContainer.gameObject.SetActive(false);
        }

        public GuildianNavListElemView AddListView(GuildianItemModel guildianItemModel)
        {
            GuildianNavListElemView newListElemView = Instantiate(navListElemViewRef);
            // The clone of an inactive template is inactive too, so it is activated before
            // SetData; this lets its Awake resolve the localization lookup that SetData uses.
            newListElemView.gameObject.SetActive(true);
            // Passing false keeps the template's local layout values instead of preserving world
            // position.
            newListElemView.transform.SetParent(navListElemViewRef.transform.parent, false);
            newListElemView.SetData(guildianItemModel);
            return newListElemView;
        }

        public void PlayShowTween()
        {
            transform.localScale = new Vector3(0f, 1f, 1f);
            transform.DOScaleX(1f, SHOW_TWEEN_SEC).SetEase(Ease.InOutCubic).OnComplete(onShowTweenCompleted);
        }

        void onShowTweenCompleted()
        {
            contentContainer.gameObject.SetActive(true);
        }

        public void PlayHideTween(Action onCompleteHandler = null)
        {
            // Content is hidden before the 0.2 second shrink starts, mirroring the show tween,
            // which reveals it only after growing. A given handler runs once the X scale reaches
            // 0.
            contentContainer.gameObject.SetActive(false);
            Tween tween = transform.DOScaleX(0f, HIDE_TWEEN_SEC);

            if(onCompleteHandler != null)
            {
                tween.OnComplete(() => { onCompleteHandler(); });
            }
        }

        public void UpdateStarPointsRemaining(int starPointsRemaining)
        {
            starPointsRemainingLocalizedText.UpdateSingleReplacement(CurrencyConstants.GetCurrencyDataByCode("SP").GetFormattedGlyph() + " " + starPointsRemaining);
        }
    }
}
