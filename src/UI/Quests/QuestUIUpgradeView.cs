/*
 * Fills the quest upgrade panel with the current quest's name, type icon, stat rows, cost,
 * abilities and level, or switches it to a slider layout for special quests.
 * ShowUpgradeQuestUIPanel stores the quest model and then calls SetupUpgradeView and
 * OnLevelChanged, which both read that model. For this reason, SetupSpecialView must also run
 * after it. Stat rows and ability entries are cloned from hidden template children and kept in
 * lists. Later calls reuse those clones by position, create new ones only when the lists run
 * short, and deactivate any leftovers.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using World.Zones.Quests;

namespace UI.Quests
{
    public class QuestUIUpgradeView : MonoBehaviour
    {
        private const string BASE_LEVEL_RANGE_TEXT = "Level: ";

        [SerializeField]
        private Localization.TMProLocalizedText levelRange;
        [SerializeField]
        private Image questTypeIcon;
        [SerializeField]
        private TextMeshProUGUI questTitle;

        [SerializeField]
        private TextMeshProUGUI costValueText;
        public Button DestroyQuestButton;
        public Button UpgradeQuestButton;

        [SerializeField]
        private UpgradeQuestRowView upgradeQuestRowReference;
        [SerializeField]
        private QuestAbilityListElemView questAbilityListElemViewReference;
        [SerializeField]
        private GameObject questSpecialOptionalTextArea;
        [SerializeField]
        private GameObject questSpecialSliderGameObject;
        [SerializeField]
        private GameObject questStatsAreaGameObject;

        public Slider QuestSpecialSlider;
        public Button QuestSpecialConfirmButton;
        public TextMeshProUGUI QuestSpecialText;

        [HideInInspector]
        public QuestTypeToSpritePair[] QuestTypeToIcon;
        [HideInInspector]
        public QuestParameterToSpritePair[] QuestParameterToSpritePair;

        public GameObject maxLevelReached;
        private QuestModel questModel;

        private List<UpgradeQuestRowView> upgradeQuestRowViews = new List<UpgradeQuestRowView>();
        private List<QuestAbilityListElemView> questAbilityListElemViews = new List<QuestAbilityListElemView>();

        /// <summary>
        /// The templates are hidden so that only the clones made from them appear. Starting in the
        /// normal layout keeps the slider hidden until a special quest asks for it.
        /// </summary>
        private void Awake()
        {
            upgradeQuestRowReference.gameObject.SetActive(false);
            questAbilityListElemViewReference.gameObject.SetActive(false);
            SetupNormalView();
        }

        public void HideUpgradePanel()
        {
            this.gameObject.SetActive(false);
        }

        public void ShowUpgradeQuestUIPanel(QuestNodeController questNodeController, float zoneTurnFrequency, Prestige.PrestigeMultipliersSet ZonePrestigeMultipliersSet, int numLevels, double cost)
        {
            questModel = questNodeController.QuestNodeModel.CurrentQuestModel;
            this.gameObject.SetActive(true);

            // Current and upgraded values
            SetupUpgradeView(questNodeController, zoneTurnFrequency, ZonePrestigeMultipliersSet, numLevels, cost);

            // Update level displays
            OnLevelChanged();
        }

        /// <summary>
        /// Requires ShowUpgradeQuestUIPanel to have set questModel, and reads only the first
        /// ability pair. When MaxLevel is above 1, the slider's top equals the smaller of MaxLevel
        /// and the ability amount, minus one. For example, MaxLevel 5 with amount 3 gives 2, and
        /// MaxLevel 3 with amount 10 also gives 2.
        /// </summary>
        public void SetupSpecialView()
        {
            levelRange.gameObject.SetActive(false);
            questStatsAreaGameObject.SetActive(false);
            float maxAmount = questModel.QuestAbilityDataPairs[0].QuestAbilityParams.AbilityAmount;
            questSpecialSliderGameObject.SetActive(maxAmount > 1);
            if (questModel.QuestAbilityDataPairs[0].QuestAbilityType == World.Zones.Quests.QuestAbilities.QuestAbilityType.RallyPoint)
            {
                questSpecialOptionalTextArea.SetActive(maxAmount == 0);
            }
            if (questModel.MaxLevel > 1)
            {
                QuestSpecialSlider.minValue = 0;
                if (questModel.MaxLevel < maxAmount)
                {
                    QuestSpecialSlider.maxValue = (questModel.MaxLevel - 1);
                }
                else
                {
                    QuestSpecialSlider.maxValue = (maxAmount - 1);
                }
            }

            // We need to disable the button so they can't upgrade instantly
            QuestSpecialConfirmButton.interactable = false;
            // The slider works with the zero-based level, and the label adds one. Level 0
            // therefore reads "1".
            QuestSpecialSlider.value = questModel.Level;
            QuestSpecialText.text = (QuestSpecialSlider.value + 1).ToString();
        }

        public void SetupNormalView()
        {
            levelRange.gameObject.SetActive(true);
            questStatsAreaGameObject.SetActive(true);
            questSpecialSliderGameObject.SetActive(false);
        }

        public void SetupUpgradeView(QuestNodeController questNodeController, float zoneTurnFrequency, Prestige.PrestigeMultipliersSet ZonePrestigeMultipliersSet, int numLevels, double cost)
        {
            // If this the 1st quest (i.e. which is a BOSS), don't let player destroy
            if (questNodeController.QuestNodeModel.CurrentQuestModel.QuestType == QuestType.Boss)
            {
                DestroyQuestButton.interactable = false;
            }
            else
            {
                DestroyQuestButton.interactable = true;
            }

            // The icon array is indexed by the quest type's numeric value minus one, so a type
            // whose value is 1 reads entry 0.
            questTypeIcon.sprite = QuestTypeToIcon[(int)(questNodeController.QuestNodeModel.CurrentQuestModel.QuestType - 1)].QuestTypeIcon;

            questTitle.text = questNodeController.QuestNodeModel.CurrentQuestModel.Name;

            QuestUIUpgradeDataStruct upgradeValues = new QuestUIUpgradeDataStruct(questNodeController.QuestNodeModel.CurrentQuestModel, numLevels, questNodeController.QuestNodeModel.CurrentQuestModel.DamageRangeRatio, ZonePrestigeMultipliersSet, zoneTurnFrequency);

            // Counts only the rows actually shown. Skipped parameters do not use up a row view, so
            // the visible rows stay packed together.
            int index = 0;
            // No string for no value
            for (int i = 0; i < upgradeValues.QuestParametersRows.Length; i++)
            {
                QuestParameter questParameterType = upgradeValues.QuestParametersRows[i];
                if (questParameterType == QuestParameter.None || upgradeValues.currentValues[i] == null)
                {
                    continue;
                }

                UpgradeQuestRowView upgradeQuestRowView = null;

                // When every pooled row is already in use, a new one is cloned. It is parented
                // beside the template with worldPositionStays false, so it takes the layout's
                // local placement.
                if (index >= upgradeQuestRowViews.Count)
                {
                    upgradeQuestRowView = Instantiate(upgradeQuestRowReference);
                    upgradeQuestRowView.transform.SetParent(upgradeQuestRowReference.transform.parent, false);
                    upgradeQuestRowViews.Add(upgradeQuestRowView);
                }
                else
                {
                    upgradeQuestRowView = upgradeQuestRowViews[index];
                }

                upgradeQuestRowView.gameObject.SetActive(true);

                upgradeQuestRowView.isTimeValue = questParameterType == QuestParameter.Recharge;

                // Unlike the type icons, parameter icons are indexed by the parameter's own
                // numeric value. The last flag is true when the zero-based level equals MaxLevel -
                // 1, and the row then shows "--" in place of the upgraded value.
                upgradeQuestRowView.SetValues(QuestParameterToSpritePair[(int)questParameterType].QuestParametersIcon, upgradeValues.currentValues[i], upgradeValues.upgradedValues[i], questModel.Level == (questModel.MaxLevel - 1));

                index++;
            }

            // Hides any pooled rows left over from a quest that had more stats than this one.
            for (; index < upgradeQuestRowViews.Count; index++)
            {
                upgradeQuestRowViews[index].gameObject.SetActive(false);
            }

            // A multi-level purchase prefixes the count, so numLevels 3 gives "(x3) " followed by
            // the formatted cost. One level or fewer shows the cost alone.
            string costStr = (numLevels <= 1) ? NumberUtils.GetSuffixedStringFromNumber(cost, 2) : "(x" + numLevels + ") " + NumberUtils.GetSuffixedStringFromNumber(cost, 2);

            costValueText.text = costStr;

            // Every ability entry is hidden first. The loop below then reactivates exactly as many
            // as the quest has abilities.
            for (int i = 0; i < questAbilityListElemViews.Count; i++)
            {
                questAbilityListElemViews[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < questNodeController.QuestAbilitiesTurnController.AllAbilities.Count; i++)
            {
                World.Zones.Quests.QuestAbilities.QuestAbilityControllerBase ability = questNodeController.QuestAbilitiesTurnController.AllAbilities[i];

                QuestAbilityListElemView questAbilityListElem = null;

                // The pool grows by one at most per step, so when i reaches the pool size, a
                // single new entry is cloned and appended.
                if (i == questAbilityListElemViews.Count)
                {
                    questAbilityListElem = Instantiate(questAbilityListElemViewReference);
                    questAbilityListElem.transform.SetParent(questAbilityListElemViewReference.transform.parent, false);
                    questAbilityListElemViews.Add(questAbilityListElem);
                }
                else
                {
                    questAbilityListElem = questAbilityListElemViews[i];
                }

                questAbilityListElem.gameObject.SetActive(true);
                questAbilityListElem.SetData(ability);
            }

            OnLevelChanged();
        }

        private void OnLevelChanged()
        {
            // Shows the level as one-based over the maximum. Level 0 of MaxLevel 10 becomes
            // "(1/10)".
            levelRange.UpdateSingleReplacement($"({questModel.Level + 1}/{questModel.MaxLevel})");
        }

    }
}
