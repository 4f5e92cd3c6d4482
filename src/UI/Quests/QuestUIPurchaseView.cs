/*
 * Builds the list of quest purchase buttons from a growing pool whose first member is the template
 * button. SetupPurchaseView fills the existing buttons first, hides and clears the surplus ones,
 * and clones the template for any quests left over. The pool never shrinks.
 */
using System.Collections.Generic;
using World.Zones.Quests;

using UnityEngine;

namespace UI.Quests {
    public class QuestUIPurchaseView : MonoBehaviour {
        [SerializeField]
        private SelectQuestButton selectQuestButtonBase;
        [HideInInspector]
        public QuestTypeToSpritePair[] QuestTypeToIcon;
        [HideInInspector]
        public QuestParameterToSpritePair[] QuestParameterToSpritePair;

        [HideInInspector]
        public List<SelectQuestButton> createdSelectQuestButtons = new List<SelectQuestButton>();

        public void Awake() {
            // The template joins the pool at index 0, so it is reused as the first button.
            createdSelectQuestButtons.Add(selectQuestButtonBase);
        }

        public void HidePurchasePanel() {
            gameObject.SetActive(false);
        }

        public void ShowPurchaseQuestUIPanel() {
            gameObject.SetActive(true);
        }

        public void SetupPurchaseView(QuestModel[] questModels, TurnBased.TurnDispatcher zoneTurnDispatcher, Prestige.PrestigeMultipliersSet zonePrestigeMultipliersSet) {
            int index = 0;
            int questModelsCount = questModels.Length;

            int cCount = createdSelectQuestButtons.Count;
            for (; index < cCount; ++index) {
                if (index >= questModelsCount) {
                    createdSelectQuestButtons[index].gameObject.SetActive(false);
                    createdSelectQuestButtons[index].ClearQuestModel();
                } else {
                    // The icon array is indexed by QuestType minus one, so its first entry belongs
                    // to the quest type whose value is 1.
                    createdSelectQuestButtons[index].Setup(QuestParameterToSpritePair, questModels[index], QuestTypeToIcon[(int)questModels[index].QuestType - 1].QuestTypeIcon, zoneTurnDispatcher, zonePrestigeMultipliersSet);
                    createdSelectQuestButtons[index].gameObject.SetActive(true);
                }
            }

            // Runs only when there are more quests than buttons, continuing the index from the
            // first loop; 5 quests with 3 buttons clones 2.
            for (; index < questModelsCount; ++index) {
                SelectQuestButton selectQuestButton = Instantiate(selectQuestButtonBase);
                // Passing false keeps the clone's local layout under the shared parent.
                selectQuestButton.transform.SetParent(selectQuestButtonBase.transform.parent, false);
                selectQuestButton.gameObject.SetActive(true);
                createdSelectQuestButtons.Add(selectQuestButton);
                createdSelectQuestButtons[index].Setup(QuestParameterToSpritePair, questModels[index], QuestTypeToIcon[(int)questModels[index].QuestType - 1].QuestTypeIcon, zoneTurnDispatcher, zonePrestigeMultipliersSet);
            }
        }
    }
}
