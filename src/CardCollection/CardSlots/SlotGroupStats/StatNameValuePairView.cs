/*
 * Writes one stat into a row's two text fields, adding a colon after the name. The value's colour
 * shows whether the stat is augmented.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardCollection.CardSlots.SlotGroupStats
{
    public class StatNameValuePairView : MonoBehaviour
    {
        /// <summary>
        /// Both colours default to white, so augmented and standard values look the same until they
        /// are set in the inspector.
        /// </summary>
        [SerializeField] private Color augmentedColor = Color.white;
        [SerializeField] private Color standardColor = Color.white;
        [SerializeField] private TextMeshProUGUI statNameText = null;
        [SerializeField] private TextMeshProUGUI statValueText = null;

        public void SetData(StatNameValuePair statNameValuePair)
        {
            statNameText.text = statNameValuePair.StatName + ":";
            statValueText.text = statNameValuePair.StatValue;
            statValueText.color = statNameValuePair.Augmented ? augmentedColor : standardColor;
        }
    }
}
