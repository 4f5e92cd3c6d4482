/*
 * Acts as the quest window's root. Each Show method activates exactly one of the upgrade, purchase
 * and locked child panels, hides the other two, and then shows this object. In Awake it checks
 * that each quest type has an icon, hands the shared icon arrays to the upgrade and purchase
 * panels, and hides the destroy-confirmation overlay. The confirmation overlay is opened on its
 * own and never hides the other panels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using World.Zones.Quests;

namespace UI.Quests
{
    public class QuestUIView : MonoBehaviour
    {
        public const string VIEW_PREFAB_NAME = "QuestUIView";

        public QuestUIUpgradeView questUpgradeUIView;
        public QuestUIPurchaseView questPurchaseUIView;
        public QuestUILockedView questUILockedView;
        public QuestUIConfirmDestroyView QuestUIConfirmDestroyView;

        public Button CloseButton;
        public Button PreviousQuestButton;
        public Button NextQuestButton;

        public QuestTypeToSpritePair[] QuestTypeToIcon;
        public QuestParameterToSpritePair[] QuestParametertoSpritePair;

        public void Awake()
        {
            // For each quest type, the scan stops at the first matching entry that has an icon. A
            // warning is logged for each matching entry whose icon is null. A type with no entry
            // at all logs nothing.
            foreach (QuestType type in (QuestType[])Enum.GetValues(typeof(QuestType)))
            {
                for (int i = 0; i < QuestTypeToIcon.Length; i++)
                {
                    if (QuestTypeToIcon[i].QuestType == type)
                    {
                        if (QuestTypeToIcon[i].QuestTypeIcon != null)
                        {
                            break;
                        }
                        else
                        {
                            Debug.LogWarning("QuestType " + type + " is missing type icon data in QuestUIView");
                        }
                    }
                }
            }
       
            // The child panels hide these arrays from the inspector and get them only here, so
            // they cannot look up icons until this Awake has run.
            questUpgradeUIView.QuestTypeToIcon = QuestTypeToIcon;
            questPurchaseUIView.QuestTypeToIcon = QuestTypeToIcon;

            questUpgradeUIView.QuestParameterToSpritePair = QuestParametertoSpritePair;
            questPurchaseUIView.QuestParameterToSpritePair = QuestParametertoSpritePair;

            QuestUIConfirmDestroyView.gameObject.SetActive(false);
        }

        public void HideUIChildren()
        {
            questUpgradeUIView.HideUpgradePanel();
            questPurchaseUIView.HidePurchasePanel();
            questUILockedView.HideLockedPanel();
        }

        public void HideView()
        {
            this.gameObject.SetActive(false);
        }

        public void ShowPurchaseQuestUIPanel()
        {
            questUpgradeUIView.HideUpgradePanel();
            questPurchaseUIView.ShowPurchaseQuestUIPanel();
            questUILockedView.HideLockedPanel();
            this.gameObject.SetActive(true);
        }

        public void ShowUpgradeQuestUIPanel(QuestNodeController questNodeController, float zoneTurnFrequency, Prestige.PrestigeMultipliersSet ZonePrestigeMultipliersSet, int numLevels, double cost, QuestType questType)
        {
            // The panel must be shown first, because that call stores the quest model that
            // SetupSpecialView reads.
            questUpgradeUIView.ShowUpgradeQuestUIPanel(questNodeController, zoneTurnFrequency, ZonePrestigeMultipliersSet, numLevels, cost);
            if (questType == QuestType.Special)
            {
                questUpgradeUIView.SetupSpecialView();
            }
            else
            {
                questUpgradeUIView.SetupNormalView();
            }
            questPurchaseUIView.HidePurchasePanel();
            questUILockedView.HideLockedPanel();
            this.gameObject.SetActive(true);
        }

        public void ShowLockedQuestUIPanel(QuestNodeModel questNodeModel)
        {
            questUpgradeUIView.HideUpgradePanel();
            questPurchaseUIView.HidePurchasePanel();
            questUILockedView.ShowLockedQuestUIPanel(questNodeModel);
            this.gameObject.SetActive(true);
        }

        public void ShowConfirmDestroyUIPanel()
        {
            QuestUIConfirmDestroyView.gameObject.SetActive(true);
        }
    }
}
