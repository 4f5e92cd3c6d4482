/*
 * One row of the offline reward list. SetRewardGlyphAndName fills the glyph and name and picks a
 * localized prefix for the totals line. SetEarned and SetNewTotal then render numbers with two
 * decimals using NumberUtils suffix formatting.
 */
using Currency;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI.OfflineProgress
{
    public class OfflineRewardListElemView : MonoBehaviour
    {
        private const string TOTAL_FORMAT = "{0} : {1}";
        private const string NORMAL_TOTAL_PREFIX_TOKEN = "global.newtotal";
        private const string LEVELS_TOTAL_PREFIX_TOKEN = "global.levelsearned";

        [SerializeField] private TextMeshProUGUI rewardGlyphText;
        [SerializeField] private TextMeshProUGUI rewardNameText;
        [SerializeField] private LocalizedTextBase earnedLocalizedText;
        [SerializeField] private TextMeshProUGUI newTotalText;

        /// <summary>
        /// Stays empty until SetRewardGlyphAndName runs, so an earlier SetNewTotal produces " :
        /// value".
        /// </summary>
        private string totalsPrefix = string.Empty;
        private string totalSuffix;
        private LocalizationController localizationController;

        private void Awake()
        {
            // SetRewardGlyphAndName needs this lookup, so Awake must have run before it is called.
            localizationController = DIFramework.AppContext.Container.GetRegisteredInstance<LocalizationController>();
        }

        public void SetRewardGlyphAndName(string glyph, string name, bool useLevelBasedTotals)
        {
            rewardGlyphText.text = glyph;
            rewardNameText.text = name;

            // true selects the levels-earned prefix, as the XP row does; false selects the
            // new-total prefix.
            var prefixToken = !useLevelBasedTotals ? NORMAL_TOTAL_PREFIX_TOKEN : LEVELS_TOTAL_PREFIX_TOKEN;
            totalsPrefix = localizationController.GetTranslationForToken(prefixToken);
        }

        public void SetEarned(double earned)
        {
            earnedLocalizedText.UpdateSingleReplacement(NumberUtils.GetSuffixedStringFromNumber(earned, 2));
        }

        public void SetNewTotal(double total)
        {
            newTotalText.text = string.Format(TOTAL_FORMAT, totalsPrefix, NumberUtils.GetSuffixedStringFromNumber(total, 2));
        }
    }
}
