/*
 * Shows what a locked quest still needs and lets the player jump to the quest that must be bought
 * or levelled first. Setup stores that quest's zero-based index. The button reports this index
 * through onGoToQuest, and the index stays -1 until Setup runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using World.Zones.Quests;

namespace UI.Quests
{
    public class UnlockQuestView : MonoBehaviour
    {
        private const string TOKEN_PURCHASE_QUEST = "questuiview.lockedquestcontainer.purchasequest";
        private const string TOKEN_UPGRADE_QUEST = "questuiview.lockedquestcontainer.requirmentinfo";

        private const string BUTTON_REQUIRMENT_MET_TEXT = "Requirement Met";
        private const string BUTTON_LOCKED_TEXT = "Take Me There";

        public Localization.TMProLocalizedText unlockText;

        public Button goToQuestButton;

        private int zoneBasedIndex = -1;

        public event System.Action<int> onGoToQuest;

        public void Awake()
        {
            goToQuestButton.onClick.AddListener(onGoToQuestClicked);
        }

        public void Setup(QuestNodePrereqModel questNodePrereqModel)
        {
            zoneBasedIndex = questNodePrereqModel.QuestNodeZoneBasedIndex;

            // A zero-based minimum level of 0 only requires buying the quest, so only the quest
            // number is inserted. Otherwise both numbers are shown one-based, so index 2 with min
            // level 4 inserts "3" and "5".
            if (questNodePrereqModel.ZeroBasedMinLevel == 0)
            {
                unlockText.SetTokenWithSingleReplacement(TOKEN_PURCHASE_QUEST, (zoneBasedIndex + 1).ToString());
            }
            else
            {
                unlockText.SetTokenWithReplacements(TOKEN_UPGRADE_QUEST, new string[] { (zoneBasedIndex + 1).ToString(), (questNodePrereqModel.ZeroBasedMinLevel + 1).ToString() });
            }
        }

        private void onGoToQuestClicked()
        {
            if(onGoToQuest != null)
            {
                onGoToQuest(zoneBasedIndex);
            }
        }
    }
}
