/*
 * Shows the locked-quest panel, listing a node's unmet prerequisites through a fixed pool of
 * UnlockQuestView entries.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using World.Zones.Quests;

namespace UI.Quests {
    public class QuestUILockedView : MonoBehaviour {

        public UnlockQuestView[] unlockQuestViews;

        public void HideLockedPanel() {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Setup the quest description panel to display required quests to unlock additional quests
        /// </summary>
        public void ShowLockedQuestUIPanel(QuestNodeModel questNodeModel) {
            gameObject.SetActive(true);
            var questUIPrereqs = questNodeModel.QuestNodePrereqModels;
            var unlockViews = unlockQuestViews;

            int maxLength = unlockViews.Length;
            for (int index = 0; index < maxLength;++index) {
                // Entry i shows prerequisite i only if it exists and is unmet. With 3
                // prerequisites and 5 entries, entries 3 and 4 always hide, and prerequisites
                // beyond the pool size are never shown.
                if(index < questUIPrereqs.Length && !questUIPrereqs[index].requirmentMet) {
                    unlockViews[index].Setup(questUIPrereqs[index]);
                    unlockViews[index].gameObject.SetActive(true);
                }else {
                    unlockViews[index].gameObject.SetActive(false);
                }
            }
        }
    }
}
