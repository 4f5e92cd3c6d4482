/*
 * One stat row holding a localized name and a value whose color shows either the pending change or
 * the buff state.
 */
namespace GuildianRuins.Monolith.Stats
{
    using DIFramework;
    using UnityEngine;
    using TMPro;
    using Utils;
    using Localization;

    public class StatsListElemView : MonoBehaviour
    {
        private static readonly Color UNBUFFED_COLOR = new Color32(191, 191, 191, 255);
        private static readonly Color BUFFED_COLOR = new Color(1f, 0.8f, 0f, 1f);
        private static readonly Color REDUCED_COLOR = new Color(1f, 0.4f, 0f, 1f);
        private static readonly Color INCREASED_COLOR = new Color(0f, 1f, 0.2f, 1f);

        [SerializeField]
        TextMeshProUGUI statNameText;
        [SerializeField]
        TextMeshProUGUI statValueText;

        public void SetName(string statNameToken)
        {
            statNameText.text = AppContext.Container.GetRegisteredInstance<LocalizationController>().GetTranslationForToken(statNameToken);
        }

        /// <summary>
        /// A nonzero delta decides the color, green for gains and orange for losses; with no delta,
        /// the value is gold if buffed and gray otherwise.
        /// </summary>
        public void UpdateValue(double statValue, bool isBuffed, int statDelta)
        {
            statValueText.text = NumberUtils.GetSuffixedStringFromNumber(statValue, 2);

            if (statDelta != 0)
            {
                statValueText.color = statDelta >= 0 ? INCREASED_COLOR : REDUCED_COLOR;
            }
            else
            {
                statValueText.color = !isBuffed ? UNBUFFED_COLOR : BUFFED_COLOR;
            }
        }
    }
}
