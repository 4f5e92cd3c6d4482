/*
 * Fills the zone overview page: SetZone writes the difficulty, the description and the counts of
 * cities, guildhalls, quests and bosses, then refreshes the gold and XP rates. The rates come from
 * the zone's controller. They are refreshed again on each turn of the page's own dispatcher, but
 * only while the view is enabled, because the listener is added and removed through the view's
 * visibility event.
 */
using Localization;
using Prestige;
using TMPro;
using TurnBased;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using World;
using World.Zones;

namespace UI.WorldMap.ZoneDetails.Pages
{
    public class OverviewPageController : ITurnListener
    {
        private OverviewPageView overviewPageView;

        private LocalizationController localizationController;
        private ZoneModel zoneModel;
        private ZoneController zoneController;
        private TurnDispatcher turnDispatcher;
        private float updateTimeElapsedSec;
        private WorldController worldController;

        public OverviewPageController(OverviewPageView overviewPageView)
        {
            this.overviewPageView = overviewPageView;
            overviewPageView.VisibilityChanged += onViewVisibilityChanged;
            localizationController = DIFramework.AppContext.Container.GetRegisteredInstance<LocalizationController>();
            worldController = DIFramework.AppContext.Container.GetRegisteredInstance<WorldController>();
            this.turnDispatcher = new TurnDispatcher(1, 1f);
        }

        /// <summary>
        /// Subscribes to turns while the page is visible and unsubscribes when it is hidden, so a
        /// hidden page does no rate updates.
        /// </summary>
        private void onViewVisibilityChanged(bool isVisble)
        {
            if (isVisble)
            {
                turnDispatcher.AddListener(this);
            }
            else
            {
                turnDispatcher.RemoveListener(this);
            }
        }

        public void SetZone(ZoneModel zoneModel)
        {
            if (this.zoneModel != null)
            {
                turnDispatcher.RemoveListener(this);
            }
            this.zoneModel = zoneModel;
            // The zone's controller is looked up by ID and supplies the live gold and XP rates.
            this.zoneController = worldController.GetZoneControllerByID(zoneModel.ID);

            string difficultyStr = localizationController.GetTranslationForToken(PrestigeConstants.GetLocalizationTokenForDifficulty(zoneModel.PrestigeDifficultyType));
            overviewPageView.DifficultyLocalizedText.UpdateSingleReplacement(difficultyStr);
            overviewPageView.ZoneDescriptionText.text =localizationController.GetTranslationForToken(ZoneConstants.GetDescriptionTokenByIndex(zoneModel.GetZoneIndexFromID()));
            overviewPageView.CityCountLocalizedText.UpdateSingleReplacement(zoneModel.CityModels.Length.ToString());
            overviewPageView.QuestsCountLocalizedText.UpdateSingleReplacement(zoneModel.AllQuestNodeModelsInZone.Count.ToString());
            overviewPageView.BossesCountLocalizedText.UpdateSingleReplacement(zoneModel.NumBossNodes.ToString());
            
            // Sums guildhalls across all cities; two cities with 3 and 2 guildhalls show 5.
            int guildhallCount = 0;
            for (int i = 0; i < zoneModel.CityModels.Length; i++)
            {
                guildhallCount += zoneModel.CityModels[i].GuildhallModels.Length;
            }
            overviewPageView.GuildhallsCountLocalizedText.UpdateSingleReplacement(guildhallCount.ToString());
            // Called directly so the rates appear at once instead of after the first turn.
            onNextTurnStarted();
        }

        /// <summary>
        /// Turn callback that writes the zone's gold and XP rates per minute as suffixed numbers.
        /// </summary>
        public void onNextTurnStarted()
        {
            overviewPageView.GoldPerMinLocalizedText.UpdateSingleReplacement(NumberUtils.GetSuffixedStringFromNumber(zoneController.GetGoldGenRatePerMin(), 2));
            overviewPageView.XpPerMinText.UpdateSingleReplacement(NumberUtils.GetSuffixedStringFromNumber(zoneController.GetXPGenRatePerMin(), 2));
        }
    }
}
