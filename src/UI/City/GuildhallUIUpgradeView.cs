/*
 * A Unity component that holds the upgrade panel's widgets and renders the values the controller
 * passes in. Awake hides the gilding toggles and every popup and wires the popups' close buttons.
 * SetInitialValues resets the two headline texts and then calls the spawn and capacity setters.
 * Each setter shows either a fully-upgraded state or a preview of the value after the given number
 * of levels, with its cost. SetGildingViewStates switches between the unlock button and the two
 * toggles, which are disabled at once but re-enabled only after a short delay on the shared
 * coroutine runner.
 */
using System.Collections;

using CoRoutine;

using DIFramework;

using Localization;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using World.Zones.Guildhalls;

using UI.Commands;

using Utils;

using Currency;

namespace UI.City
{
    public class GuildhallUIUpgradeView : MonoBehaviour
    {
        /// <summary>
        /// Seconds between SetGildingInteractable(true) and the toggles actually becoming
        /// interactable.
        /// </summary>
        private const float INTERACTABLE_DELAY_SEC = 0.7f;

        /// <summary>
        /// These are public so the controller can attach its click and value listeners.
        /// </summary>
        public Button UpgradeSpawnTimeButton, UpgradeCapacityButton, DoneUpgradeButton;
        public Button UnlockGildingBonusesButton;
        public Toggle GildDoubleSpawnToggle, GildMaxCapacityToggle;
        public GameObject InputBlockerPopupContainer;
        public GameObject ConfirmPopupContainer;
        public Button ConfirmPurchaseGildingButton;
        public GameObject GoToStorePopupContainer;
        public Button GoToStoreButton;

        [SerializeField]
        private TextMeshProUGUI minimumSpawnTime;
        [SerializeField]
        private TMProLocalizedText minimumSpawnTimeLocalized;
        [SerializeField]
        private TextMeshProUGUI currentSpawnTime;
        [SerializeField]
        private GameObject spawnUpgradeArrow;
        [SerializeField]
        private TextMeshProUGUI upgradedSpawnTime;
        [SerializeField]
        private TextMeshProUGUI upgradeSpawnTimeCost;
        [SerializeField]
        private GameObject SpawnTimeMaxLevelText;

        [SerializeField]
        private TextMeshProUGUI highestGuildianCount;
        [SerializeField]
        private TMProLocalizedText highestGuildianCountLocalized;
        [SerializeField]
        private TextMeshProUGUI currentMaxGuildians;
        [SerializeField]
        private GameObject capacityUpgradeArrow;
        [SerializeField]
        private TextMeshProUGUI upgradedMaxGuildians;
        [SerializeField]
        private TextMeshProUGUI upgradeMaxGuildianCost;
        [SerializeField]
        private GameObject CapacityMaxLevelText;

        [SerializeField]
        private LocalizedTextBase unlockGildingLocalizedText;
        [SerializeField]
        private LocalizedTextBase gildMaxCapacityLocalizedText;

        [SerializeField]
        private Button CloseConfirmPopupButton;
        [SerializeField]
        private Button CloseStorePopupButton;

        /// <summary>
        /// The minimum and highest tokens take one replacement value. The fully-upgraded token
        /// replaces them once a row reaches its limit.
        /// </summary>
        private const string TOKEN_MINIMUM_SPAWN_TURNS = "cityuiview.guildhalluiupgradeview.minimum";
        private const string TOKEN_MAXIMUM_GUILDIANS = "cityuiview.guildhalluiupgradeview.highest";
        private const string TOKEN_FULLY_UPGRADED = "cityuiview.guildhalluiupgradeview.fullyupgraded";

        private CoRoutineRunner coRoutineRunner;

        private void Awake()
        {
            // The toggles start hidden and appear only when SetGildingViewStates is told gilding
            // is unlocked.
            GildDoubleSpawnToggle.gameObject.SetActive(false);
            GildMaxCapacityToggle.gameObject.SetActive(false);
            GoToStorePopupContainer.SetActive(false);
            ConfirmPopupContainer.SetActive(false);
            InputBlockerPopupContainer.SetActive(false);

            coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();

            CloseConfirmPopupButton.onClick.AddListener(OnCloseButton);
            CloseStorePopupButton.onClick.AddListener(OnCloseButton);
        }

        /// <summary>
        /// Both popups share this handler, which hides all three containers so the blocker never
        /// stays up alone.
        /// </summary>
        private void OnCloseButton()
        {
            InputBlockerPopupContainer.SetActive(false);
            GoToStorePopupContainer.SetActive(false);
            ConfirmPopupContainer.SetActive(false);
        }

        public void SetInitialValues(GuildhallModel guildhallModel, double capacityCost, int numCapacityLevels, double spawnTimeCost, int numSpawnLevels)
        {
            // The panel is reused across guildhalls, so the bold golden style left by a fully
            // upgraded one is reset before the setters run.
            minimumSpawnTime.fontStyle = FontStyles.Normal;
            minimumSpawnTime.color = RootUIController.BASE_NUMBER_COLOUR;
            minimumSpawnTimeLocalized.SetTokenWithSingleReplacement(TOKEN_MINIMUM_SPAWN_TURNS, guildhallModel.MinSpawnTurns.ToString());

            highestGuildianCount.fontStyle = FontStyles.Normal;
            highestGuildianCount.color = RootUIController.BASE_NUMBER_COLOUR;
            highestGuildianCountLocalized.SetTokenWithSingleReplacement(TOKEN_MAXIMUM_GUILDIANS, guildhallModel.MaxCapacity.ToString());


            // The rows are set after the reset, so a row at its limit can switch its headline back
            // to the fully-upgraded style.
            SetSpawnValues(guildhallModel, spawnTimeCost, numSpawnLevels);
            SetCapacityValues(guildhallModel, capacityCost, numCapacityLevels);
        }

        public void SetGildingViewStates(bool isGildingUnlocked, int unlockGildingCost, bool isSpawnGilded, bool isMaxCapacityGilded, int additionalCapacity)
        {
            UnlockGildingBonusesButton.gameObject.SetActive(!isGildingUnlocked);
            // The unlock cost is shown after the glyph of the currency with code "GM", as the
            // glyph followed by the bare number.
            unlockGildingLocalizedText.UpdateSingleReplacement(CurrencyConstants.GetCurrencyDataByCode("GM").GetFormattedGlyph() + unlockGildingCost);

            GildDoubleSpawnToggle.gameObject.SetActive(isGildingUnlocked);
            // Assigning isOn can fire the controller's toggle handlers, which ignore values the
            // model already holds.
            GildDoubleSpawnToggle.isOn = isSpawnGilded;

            GildMaxCapacityToggle.gameObject.SetActive(isGildingUnlocked);
            GildMaxCapacityToggle.isOn = isMaxCapacityGilded;

            // The gilded extra capacity fills the max-capacity toggle's label.
            gildMaxCapacityLocalizedText.UpdateSingleReplacement(additionalCapacity.ToString());
        }

        public void SetSpawnValues(GuildhallModel guildhallModel, double cost, int numSpawnLevels)
        {
            currentSpawnTime.text = guildhallModel.SpawnTurns.ToString();

            // Reaching the minimum counts as fully upgraded. The button and arrow are hidden, the
            // preview reads "--" and the headline turns bold and golden.
            if (guildhallModel.SpawnTurns == guildhallModel.MinSpawnTurns)
            {
                UpgradeSpawnTimeButton.gameObject.SetActive(false);
                spawnUpgradeArrow.SetActive(false);
                SpawnTimeMaxLevelText.SetActive(true);
                upgradedSpawnTime.text = "--";
                minimumSpawnTimeLocalized.SetToken(TOKEN_FULLY_UPGRADED);
                minimumSpawnTime.fontStyle = FontStyles.Bold;
                minimumSpawnTime.color = RootUIController.GOLDEN_TEXT_COLOUR;
            }
            else
            {
                UpgradeSpawnTimeButton.gameObject.SetActive(true);
                spawnUpgradeArrow.SetActive(true);
                SpawnTimeMaxLevelText.SetActive(false);
                // The preview is clamped to the minimum. For example, with 10 turns, 3 levels and
                // a minimum of 8, 10 − 3 = 7 falls below 8, so 8 is shown.
                int newSpawnTime = guildhallModel.SpawnTurns - numSpawnLevels >= guildhallModel.MinSpawnTurns ? guildhallModel.SpawnTurns - numSpawnLevels : guildhallModel.MinSpawnTurns;
                upgradedSpawnTime.text = newSpawnTime.ToString();

                // A level count of 1 or less shows the bare cost. A higher count, such as 5, shows
                // "(x5) " before it. The cost is displayed as given and is not multiplied here.
                string costText = numSpawnLevels <= 1 ? NumberUtils.GetSuffixedStringFromNumber(cost) : ("(x" + numSpawnLevels + ") " + NumberUtils.GetSuffixedStringFromNumber(cost));

                upgradeSpawnTimeCost.text = costText;
            }
        }

        public void SetCapacityValues(GuildhallModel guildhallModel, double cost, int numCapacityLevels)
        {
            currentMaxGuildians.text = guildhallModel.CurrentCapacity.ToString();

            // At the maximum, the capacity row switches to its fully-upgraded state in the same
            // way as the spawn row.
            if (guildhallModel.CurrentCapacity == guildhallModel.MaxCapacity)
            {
                UpgradeCapacityButton.gameObject.SetActive(false);
                capacityUpgradeArrow.SetActive(false);
                CapacityMaxLevelText.SetActive(true);
                upgradedMaxGuildians.text = "--";
                highestGuildianCountLocalized.SetToken(TOKEN_FULLY_UPGRADED);
                highestGuildianCount.fontStyle = FontStyles.Bold;
                highestGuildianCount.color = RootUIController.GOLDEN_TEXT_COLOUR;
            }
            else
            {
                UpgradeCapacityButton.gameObject.SetActive(true);
                capacityUpgradeArrow.SetActive(true);
                CapacityMaxLevelText.SetActive(false);
                // The preview is clamped to the maximum. For example, with a current capacity of
                // 18, 5 levels and a maximum of 20, 23 exceeds 20, so 20 is shown.
                int newMaxCap = guildhallModel.CurrentCapacity + numCapacityLevels <= guildhallModel.MaxCapacity ? guildhallModel.CurrentCapacity + numCapacityLevels : guildhallModel.MaxCapacity;
                upgradedMaxGuildians.text = newMaxCap.ToString();

                string costText = numCapacityLevels <= 1 ? NumberUtils.GetSuffixedStringFromNumber(cost) : ("(x" + numCapacityLevels + ") " + NumberUtils.GetSuffixedStringFromNumber(cost));

                upgradeMaxGuildianCost.text = costText;
            }
        }

        public void SetGildingInteractable(bool interactable)
        {
            // Disabling takes effect immediately, while enabling waits INTERACTABLE_DELAY_SEC.
            if (!interactable)
            {
                GildDoubleSpawnToggle.interactable = false;
                GildMaxCapacityToggle.interactable = false;
            }
            else
            {
                // Each call with true starts a new coroutine on the shared runner.
                coRoutineRunner.StartCoroutine(setInteractableActiveAfterDelay());
            }
        }

        private IEnumerator setInteractableActiveAfterDelay()
        {
            yield return new WaitForSeconds(INTERACTABLE_DELAY_SEC);
            GildDoubleSpawnToggle.interactable = true;
            GildMaxCapacityToggle.interactable = true;
        }
    }
}
