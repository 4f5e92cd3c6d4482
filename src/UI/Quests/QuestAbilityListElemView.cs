/*
 * Fills one ability row from a quest ability controller: the name is tinted with the controller's
 * colour and followed by a colon, and the description sits beside it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using World.Zones.Quests.QuestAbilities;

namespace UI.Quests
{
    public class QuestAbilityListElemView : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI AbilityNameText;
        [SerializeField] TextMeshProUGUI AbilityDescriptionText;

        public void SetData(QuestAbilityControllerBase questAbilityController)
        {
            AbilityNameText.color = questAbilityController.Color;
            AbilityNameText.text = questAbilityController.Name + ":";
            AbilityDescriptionText.text = questAbilityController.Description;
        }
    }
}
