/*
 * Represents one selectable quest in the purchase list. Setup stores the quest model and turn
 * dispatcher, sets the name and icon, and fills the stat slots, cost and localized type texts.
 * Stats are written into consecutive slots through a shared index that only advances when a stat
 * is actually shown. Unused slots are then hidden. A click raises onQuestSelected with the stored
 * model, which is null after ClearQuestModel.
 */
using Prestige;
using System;
using TMPro;
using TurnBased;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;
using World.Zones.Quests;

namespace UI.Quests
{
    [RequireComponent(typeof(Button))]
    public class SelectQuestButton : MonoBehaviour
    {
        private const string TOKEN_EXPLORE_DESCRIPTION = "questuiview.purchasequest.exploredescription";
        private const string TOKEN_EXPLORE_TYPE_NAME = "questtype.explore";
        private const string TOKEN_BATTLE_DESCRIPTION = "questuiview.purchasequest.battledescription";
        private const string TOKEN_BATTLE_TYPE_NAME = "questtype.battle";
        private const string TOKEN_BOSS_DESCRIPTION = "questuiview.purchasequest.bossdescription";
        private const string TOKEN_BOSS_TYPE_NAME = "questtype.boss";
        private const string TOKEN_SPECIAL_DESCRIPTION = "questuiview.purchasequest.specialdescription";
        private const string TOKEN_SPECIAL_TYPE_NAME = "questtype.special";

        public const string VIEW_PREFAB_NAME = "SelectQuestButton";

        public UnityAction<QuestModel> onQuestSelected;

        public Button selectQuestButton;
        public Image costImageBackground;

        [SerializeField]
        private TextMeshProUGUI questName;
        [SerializeField]
        private Image questIconImage;
        [SerializeField]
        private TextMeshProUGUI purchaseCost;
        [SerializeField]
        private Image[] questParameterIcons;
        [SerializeField]
        private TextMeshProUGUI[] questParameterValues;
        [SerializeField]
        private Localization.TMProLocalizedText extraInfoText;
        [SerializeField]
        private Localization.TMProLocalizedText questTypeNameText;

        [HideInInspector]
        public QuestModel QuestModel
        {
            get;
            private set;
        }

        private TurnDispatcher zoneTurnDispatcher;

        private void Awake()
        {            
            selectQuestButton.onClick.AddListener(onQuestSelectedClicked);
        }

        public void Setup(QuestParameterToSpritePair[] QuestParametertoSpritePair, QuestModel questModel, Sprite questTypeSprite, TurnDispatcher zoneTurnDispatcher, PrestigeMultipliersSet zonePrestigeMultipliersSet)
        {
            QuestModel = questModel;

            this.zoneTurnDispatcher = zoneTurnDispatcher;

            questName.text = QuestModel.Name;
            questIconImage.sprite = questTypeSprite;

            LoadAllQuestStats(QuestParametertoSpritePair, zonePrestigeMultipliersSet);
        }

        /// <summary>
        /// Each stat is shown only when its value is positive, except loot drop, which is also
        /// shown when negative. The icon and value arrays need at least as many slots as stats
        /// shown.
        /// </summary>
        private void LoadAllQuestStats(QuestParameterToSpritePair[] QuestParametertoSpritePair, PrestigeMultipliersSet zonePrestigeMultipliersSet)
        {
            int index = 0;

            double progressValue = QuestModel.TotalProgress;
            if (progressValue > 0f)
            {
                LoadIndividualStat(QuestParametertoSpritePair, QuestModel.QuestTypeData.GetProgressParameterType, progressValue, QuestModel.DamageRangeRatio, ref index);
            }

            double effectAmountValue = QuestModel.EffectAmount;
            if (effectAmountValue > 0f)
            {
                LoadIndividualStat(QuestParametertoSpritePair, QuestModel.QuestTypeData.GetEffectParameterType, effectAmountValue, QuestModel.DamageRangeRatio, ref index);
            }

            double currencyOutput = QuestModel.CurrencyOutput;
            if (currencyOutput > 0f)
            {
                LoadIndividualStat(QuestParametertoSpritePair, QuestModel.QuestTypeData.GetCurrencyParameterType, currencyOutput, QuestModel.DamageRangeRatio, ref index);
            }

            double experienceGained = QuestModel.ExperienceGained;
            if (experienceGained > 0)
            {
                LoadIndividualStat(QuestParametertoSpritePair, QuestModel.QuestTypeData.GetExperienceParameterType, experienceGained, QuestModel.DamageRangeRatio, ref index);
            }

            float lootDrop = QuestModel.LootDropPercentage;
            if (lootDrop > 0)
            {
                LoadIndividualStat(QuestParametertoSpritePair, QuestModel.QuestTypeData.GetLootDropParameterType, QuestModel.LootDropPercentage, QuestModel.DamageRangeRatio, ref index);
            }
            else if (lootDrop < 0)
            {
                // Bosses require a 0 value to be passed through rather than lootDropValue = 0
                LoadIndividualStat(QuestParametertoSpritePair, QuestModel.QuestTypeData.GetLootDropParameterType, 0, QuestModel.DamageRangeRatio, ref index);
            }

            // Turns off the container (the icon's parent) of every slot that no stat filled.
            for (; index < questParameterIcons.Length; index++)
            {
                questParameterIcons[index].transform.parent.gameObject.SetActive(false);
            }

            double cost = QuestModel.InitialCost;
            purchaseCost.text = NumberUtils.GetSuffixedStringFromNumber(cost, 2);

            // Only these four types set the texts. For any other type, both texts keep whatever
            // tokens they already had.
            if (QuestModel.QuestType == QuestType.Battle)
            {
                extraInfoText.SetToken(TOKEN_BATTLE_DESCRIPTION);
                questTypeNameText.SetToken(TOKEN_BATTLE_TYPE_NAME);
            }
            else if (QuestModel.QuestType == QuestType.Explore)
            {
                extraInfoText.SetToken(TOKEN_EXPLORE_DESCRIPTION);
                questTypeNameText.SetToken(TOKEN_EXPLORE_TYPE_NAME);
            }
            else if (QuestModel.QuestType == QuestType.Boss)
            {
                extraInfoText.SetToken(TOKEN_BOSS_DESCRIPTION);
                questTypeNameText.SetToken(TOKEN_BOSS_TYPE_NAME);
            }
            else if (QuestModel.QuestType == QuestType.Special)
            {
                extraInfoText.SetToken(TOKEN_SPECIAL_DESCRIPTION);
                questTypeNameText.SetToken(TOKEN_SPECIAL_TYPE_NAME);
            }
        }

        /// <summary>
        /// When the quest type maps a stat to None, nothing is written and index stays the same, so
        /// the next stat takes that slot.
        /// </summary>
        private void LoadIndividualStat(QuestParameterToSpritePair[] QuestParametertoSpritePair, Func<QuestParameter> GetFieldType, double value, float range, ref int index)
        {
            QuestParameter fieldType = GetFieldType();

            if (fieldType != QuestParameter.None)
            {
                questParameterIcons[index].transform.parent.gameObject.SetActive(true);
                questParameterIcons[index].sprite = QuestParametertoSpritePair[(int)fieldType].QuestParametersIcon;
                if (fieldType == QuestParameter.Recharge)
                {
                    // Recharge is a turn count converted to seconds and truncated to an int. For
                    // example, 3.5 turns with a 2-second turn delay shows 7 seconds.
                    questParameterValues[index].text = NumberUtils.GetSuffixedStringTime((int)(this.zoneTurnDispatcher.TurnDelaySec * value));
                }
                else if (fieldType == QuestParameter.Attack)
                {
                    // Attack is shown as a spread around value. For example, 100 with a range of
                    // 0.2 shows the formatted values 80 and 120, joined by "-".
                    questParameterValues[index].text = NumberUtils.GetSuffixedStringFromNumber((value) * (1 - range), 2) + "-" + NumberUtils.GetSuffixedStringFromNumber((value) * (1 + range), 2);
                }
                else if (fieldType == QuestParameter.LootDrop)
                {
                    questParameterValues[index].text = NumberUtils.GetSuffixedStringFromNumber(value, 2) + "%";
                }
                else
                {
                    questParameterValues[index].text = NumberUtils.GetSuffixedStringFromNumber(value, 2);
                }
                index++;
            }
        }

        public void ClearQuestModel()
        {
            QuestModel = null;
        }

        private void onQuestSelectedClicked()
        {
            if (onQuestSelected != null)
            {
                // Passes the stored model as is, so after ClearQuestModel the listener receives
                // null.
                onQuestSelected(QuestModel);
            }
        }
    }
}
