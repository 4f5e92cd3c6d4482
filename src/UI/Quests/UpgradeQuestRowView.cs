/*
 * Renders one row of the upgrade panel: a parameter icon, the current value and the value after
 * upgrading.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using World.Zones.Quests.QuestAbilities;

namespace UI.Quests
{
    public class UpgradeQuestRowView : MonoBehaviour
    {
        [SerializeField]
        private Image questParameterIcon;

        [SerializeField]
        private TextMeshProUGUI currentText;

        [SerializeField]
        private TextMeshProUGUI upgradeDifferenceText;

        [HideInInspector]
        public bool isTimeValue = false;

        public void SetValues(Sprite fieldIcon, string currentValue, string upgradedValue, bool maxLevel)
        {
            questParameterIcon.sprite = fieldIcon;
            currentText.text = currentValue;

            // At max level there is no next value, so "--" is shown and upgradedValue is ignored.
            if(!maxLevel)
            {
                upgradeDifferenceText.text = upgradedValue;
            }
            else
            {
                upgradeDifferenceText.text = "--";
            }
        }

        private string GetSuffixedString(double value, float zoneTurnFrequency)
        {
            if (isTimeValue)
            {
                return NumberUtils.GetSuffixedStringTime((int)System.Math.Floor(zoneTurnFrequency * value));
            }

            return NumberUtils.GetSuffixedStringFromNumber(System.Math.Floor(value), 2);
        }
    }
}
