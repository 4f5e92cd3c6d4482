/*
 * Holds the references of the prestige layout and fills its texts. Awake hides the confirmation
 * panel and caches the translated increase and decrease words and the plus and minus glyphs.
 * SetConfirmationPanelText later passes these as replacement arrays, so the LocalizationController
 * must be registered before the view wakes. SetPrestigeDifficultyText fills the description,
 * title, recommended level and star point texts for a difficulty. SetLocked swaps the locked
 * container for the info container and list.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is responsible for holding the UI references for the prestige layout.
/// </summary>
namespace UI.WorldMap.ZoneDetails.Pages.Prestige
{
	public class PrestigeUIView : MonoBehaviour
	{
		private const string PRESTIGE_LEVEL_INFO_TOKEN = "worldmapuiview.prestigelayout.prestigelevelinfo.";
		const string DIFFICULTY_INCREASE_TOKEN = "worldmapuiview.prestigeconfirmationpanel.increase";
		const string DIFFICULTY_DECREASE_TOKEN = "worldmapuiview.prestigeconfirmationpanel.decrease";

		[SerializeField] private Localization.TMProLocalizedText newPrestigeLevelInformationText;
		[SerializeField] private Localization.TMProLocalizedText prestigeTitleText;
		[SerializeField] private TMPro.TextMeshProUGUI recommendedLevelText;
		[SerializeField] private TMPro.TextMeshProUGUI starPointsToEarnText;
		[SerializeField] private GameObject alreadyEarnedStarPointsForDifficulty;

		public UnityEngine.UI.Button PrestigeButton;
		public TMProLocalizedText prestigeRequirmentText;
		public PrestigeListView PrestigeListView;

		public GameObject PrestigeLockedContainer;
		public GameObject PrestigeInfoContainer;
		public GameObject confirmPrestigePanel;
		public UnityEngine.UI.Button confirmPrestigeButton;
		public UnityEngine.UI.Button cancelPrestigeButton;

		public TMProLocalizedText prestigeConfirmationText;
		public TMProLocalizedText prestigeConfirmationGlyphs;
		public TMProLocalizedText prestigeUnlockCostText;
		
		private string[] increaseDifficultyStrings = new string[2];
		private string[] decreaseDifficultyStrings = new string[2];
		private string[] increaseDifficultyGlyphs = new string[5];
		private string[] decreaseDifficultyGlyphs = new string[5];

		private void Awake()
		{
			this.confirmPrestigePanel.SetActive(false);
			LocalizationController locController = DIFramework.AppContext.Container.GetRegisteredInstance<LocalizationController>();
			// Each slot gets the same translation; UpdateReplacements takes the whole array, so
			// every replacement in the confirmation text shows that word.
			for (int i = 0; i < this.increaseDifficultyStrings.Length; i++)
			{
				this.increaseDifficultyStrings[i] = locController.GetTranslationForToken(DIFFICULTY_INCREASE_TOKEN);
				this.decreaseDifficultyStrings[i] = locController.GetTranslationForToken(DIFFICULTY_DECREASE_TOKEN);
			}

			// Five identical signs for the glyph text, filled the same way.
			for (int i = 0; i < this.increaseDifficultyGlyphs.Length; i++)
			{
				this.increaseDifficultyGlyphs[i] = "+";
				this.decreaseDifficultyGlyphs[i] = "-";
			}
		}

		public void SetPrestigeDifficultyText(global::Prestige.PrestigeDifficultyType difficulty, int recommendedLevel, int starPointsToEarnForDifficulty, bool starPointsAlreadyEarned)
		{
			// The token is the prefix plus the lowercased enum name, e.g. Stalwart gives
			// worldmapuiview.prestigelayout.prestigelevelinfo.stalwart.
			this.newPrestigeLevelInformationText.SetToken(this.DifficultyTypeToRequirmentLocalizationToken(difficulty));
			// The lowest difficulty (value 0) has no requirement, so the requirement text keeps
			// whatever it last held; for any other difficulty it shows the translated name of the
			// difficulty one below.
			if ( difficulty != 0 )
			{
				var totalBossProgress = DIFramework.AppContext.Container.GetRegisteredInstance<LocalizationController>().GetTranslationForToken(global::Prestige.PrestigeConstants.GetLocalizationTokenForDifficulty( difficulty-1 ));
				this.prestigeRequirmentText.UpdateSingleReplacement(totalBossProgress);
			}
			this.prestigeTitleText.SetToken( global::Prestige.PrestigeConstants.GetLocalizationTokenForDifficulty(difficulty ) );
			this.recommendedLevelText.text = recommendedLevel.ToString();
			// For example, 3 star points is shown as x3.
			this.starPointsToEarnText.text = "x" + starPointsToEarnForDifficulty.ToString();
			this.alreadyEarnedStarPointsForDifficulty.SetActive(starPointsAlreadyEarned);
		}

		private string DifficultyTypeToRequirmentLocalizationToken(global::Prestige.PrestigeDifficultyType difficulty)
		{
			return PRESTIGE_LEVEL_INFO_TOKEN + difficulty.ToString().ToLower();
		}

		/// <summary>
		/// Locked shows only the locked container; unlocked shows the info container and the
		/// difficulty list.
		/// </summary>
		public void SetLocked(bool locked)
		{
			this.PrestigeLockedContainer.SetActive(locked);
			this.PrestigeInfoContainer.SetActive(!locked);
			this.PrestigeListView.gameObject.SetActive(!locked);
		}

		public void SetConfirmationPanelText(global::Prestige.PrestigeDifficultyType currentDifficulty, global::Prestige.PrestigeDifficultyType newDifficulty, double firstTimeCost, bool isFirstTime)
		{
			// The cost line is shown, and its number formatted with a suffix, only on a first
			// attempt.
			this.prestigeUnlockCostText.gameObject.SetActive(isFirstTime);
			if(isFirstTime)
			{
				this.prestigeUnlockCostText.UpdateSingleReplacement(Utils.NumberUtils.GetSuffixedStringFromNumber(firstTimeCost, 2));	
			}

			// Equal difficulties take the decrease wording; the prestige button is hidden when the
			// selected row is the zone's active difficulty.
			if (currentDifficulty < newDifficulty)
			{
				this.prestigeConfirmationText.UpdateReplacements(this.increaseDifficultyStrings);
				this.prestigeConfirmationGlyphs.UpdateReplacements(this.increaseDifficultyGlyphs);
			}
			else
			{
				this.prestigeConfirmationText.UpdateReplacements(this.decreaseDifficultyStrings);
				this.prestigeConfirmationGlyphs.UpdateReplacements(this.decreaseDifficultyGlyphs);
			}
		}
	}
}
