/*
 * Holds the overview page's text fields and reports its own enabling and disabling through
 * VisibilityChanged, which the overview controller uses to start and stop turn updates.
 */
using UnityEngine;
using Localization;
using TMPro;
using UnityEngine.UI;

namespace UI.WorldMap.ZoneDetails.Pages
{
    public class OverviewPageView : MonoBehaviour
    {
        public event System.Action<bool> VisibilityChanged;

        public LocalizedTextBase DifficultyLocalizedText;
        public TextMeshProUGUI ZoneDescriptionText;

        public LocalizedTextBase CityCountLocalizedText;
        public LocalizedTextBase GuildhallsCountLocalizedText;
        public LocalizedTextBase QuestsCountLocalizedText;
        public LocalizedTextBase BossesCountLocalizedText;
        public LocalizedTextBase GoldPerMinLocalizedText;
        public Image GoldPerMinFillImage;
        public LocalizedTextBase XpPerMinText;
        public Image XPPerMinFillImage;

        /// <summary>
        /// Raised on every enable and disable once a listener is attached; enables that happen
        /// before that go unreported.
        /// </summary>
        private void OnEnable()
        {
            if (VisibilityChanged != null)
                VisibilityChanged(true);
        }

        private void OnDisable()
        {
            if (VisibilityChanged != null)
                VisibilityChanged(false);
        }
    }
}
