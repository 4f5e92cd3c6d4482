/*
 * Drives the quest panel for one quest node at a time. SetQuestNodeController attaches a node, and
 * ShowView then picks the locked, purchase or upgrade panel from that node's state. Click and
 * slider listeners, wired once in the constructor, run commands for purchase, upgrade and
 * prerequisite updates, then recompute nextLevelsCost and rebuild the panel.
 * CheckIfEnoughMoneyToPurchase compares that cost, or each quest's initial cost, with gold on
 * every gold change. Hiding the panel or jumping to another node detaches the multiplier listener
 * and clears questNodeController, so a node must be set again before ShowView.
 */
using System;

using UnityEngine;
using BuyMultiple;
using TMPro;
using UnityEngine.UI;
using Player;
using Prestige;
using Utils;
using Rarity;
using Tutorial;
using World;
using World.Zones;
using World.Zones.Quests;
using World.Zones.Quests.QuestAbilities;
using World.Commands;
using UI;
using UI.Commands;

namespace UI.Quests {

    public class QuestUIController : IUIController {

        /// <summary>
        /// RGB value of 165, 141, 141.
        /// </summary>
        private static readonly Color32 DISABLED_BUTTON_COLOUR = new Color32(165, 141, 141, 255);

        public event Action<IUIController, bool> RequestFocus;

        public event Action<IUIController> ViewShown;

        public event Action<IUIController> ViewHidden;

        public Vector3 OriginalCameraPosition;

        private QuestUIView questUIView;
        private QuestNodeController questNodeController;
        private ZoneController currentZoneController;
        private PlayerModel playerModel;
        private BuyMultipleController buyMultipleController;

        /// <summary>
        /// Cost of buying the next batch of levels at the current multiplier. It is recomputed
        /// after show, purchase, upgrade and multiplier changes, and it is both the threshold for
        /// the upgrade button and the amount charged on upgrade.
        /// </summary>
        private double nextLevelsCost;

        /// <summary>
        /// Slider value last shown or applied. It starts at -1 so it differs from any real slider
        /// value until ShowView records a baseline; the special confirm button is enabled only
        /// while the slider differs from it.
        /// </summary>
        private float currentSliderSetValue = -1;

        public bool IsViewVisible {
            // Visibility is read from the view's active flag rather than tracked here.
            get { return questUIView.gameObject.activeSelf; }
        }

        public UIViewType UIViewType {
            get { return UIViewType.Quest; }
        }

        public QuestUIController(QuestUIView questUIView) {
            this.questUIView = questUIView;

            this.questUIView.questUpgradeUIView.DestroyQuestButton.onClick.AddListener(OnQuestDestroyed);
            this.questUIView.questUpgradeUIView.UpgradeQuestButton.onClick.AddListener(OnQuestUpgradedClicked);
            this.questUIView.questUpgradeUIView.QuestSpecialConfirmButton.onClick.AddListener(OnQuestSpecialConfirmButtonClicked);
            this.questUIView.questUpgradeUIView.QuestSpecialSlider.onValueChanged.AddListener(OnQuestSpecialSliderValueChanged);
            
            this.questUIView.CloseButton.onClick.AddListener(onQuestUIClosed);
            this.questUIView.PreviousQuestButton.onClick.AddListener(onPreviousQuest);
            this.questUIView.NextQuestButton.onClick.AddListener(onNextQuest);

            this.questUIView.QuestUIConfirmDestroyView.confirmButton.onClick.AddListener(OnConfirmDestroy);
            this.questUIView.QuestUIConfirmDestroyView.rejectButton.onClick.AddListener(OnRejectDestroy);

            int maxLength = questUIView.questUILockedView.unlockQuestViews.Length;
            for (int index = 0; index < maxLength; ++index) {
                // Each prerequisite entry in the locked panel routes to OnGoToQuest, so clicking
                // it jumps to that node in the current zone.
                questUIView.questUILockedView.unlockQuestViews[index].onGoToQuest += OnGoToQuest;
            }

            playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>();
            // This runs on every gold change, even while the panel is hidden; the null-node guard
            // in the handler makes that a no-op.
            playerModel.InventoryModel.GoldCurrencyAmountUpdated += CheckIfEnoughMoneyToPurchase;
            playerModel.TutorialProgressData.CompletedStep += OnTutorialStepComplete;
            // Called once directly so the previous and next buttons start in the correct tutorial
            // state before any step completes.
            OnTutorialStepComplete();

            buyMultipleController = DIFramework.AppContext.Container.GetRegisteredInstance<BuyMultipleController>();
        }

        /// <summary>
        /// Subscribed only while a node is shown. The purchase panel does not depend on the
        /// multiplier, so the work is skipped when the node has no quest.
        /// </summary>
        private void onMultiplierChanged(int multiplier) {
            if (questNodeController.QuestNodeModel.CurrentQuestModel != null) {
                nextLevelsCost = buyMultipleController.GetCostForQuestLevels(questNodeController.QuestNodeModel.CurrentQuestModel, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet);
                questUIView.questUpgradeUIView.SetupUpgradeView(questNodeController, currentZoneController.TurnDispatcher.TurnDelaySec, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet, multiplier, nextLevelsCost);
                CheckIfEnoughMoneyToPurchase(playerModel.InventoryModel.GoldCurrencyAmount);
            }
        }

        private void OnRejectDestroy() {
            questUIView.QuestUIConfirmDestroyView.gameObject.SetActive(false);
        }

        private void OnConfirmDestroy() {
            // A null CurrentQuestModel is what marks the node as unpurchased, so the node's
            // available quests are offered again and affordability is rechecked under the purchase
            // branch.
            questNodeController.QuestNodeModel.CurrentQuestModel = null;

            questUIView.ShowPurchaseQuestUIPanel();
            questUIView.questPurchaseUIView.SetupPurchaseView(questNodeController.QuestNodeModel.AvailableQuestModels, currentZoneController.TurnDispatcher, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet);
            CheckIfEnoughMoneyToPurchase(playerModel.InventoryModel.GoldCurrencyAmount);

            questUIView.QuestUIConfirmDestroyView.gameObject.SetActive(false);
        }

        /// <summary>
        /// check if the player has enoufh currency to purchase a quest node, it not, disable the button to purchase it
        /// </summary>
        private void CheckIfEnoughMoneyToPurchase(double goldCurrency) {
            // The node is null when no panel is open, for example between HideView and the next
            // SetQuestNodeController; gold updates are then ignored.
            if (questNodeController != null) {
                if (questNodeController.QuestNodeModel.CurrentQuestModel != null) {
                    //UPGRADING QUEST
                    if (nextLevelsCost<goldCurrency) {
                        questUIView.questUpgradeUIView.UpgradeQuestButton.interactable = true;
                    }else {
                        questUIView.questUpgradeUIView.UpgradeQuestButton.interactable = false;
                    }
                }else {
                    //PURCHASING QUEST
                    for (int index = 0; index < questUIView.questPurchaseUIView.createdSelectQuestButtons.Count;++index) {
                        var button = questUIView.questPurchaseUIView.createdSelectQuestButtons[index];
                        var questModel = button.QuestModel;

                        if (questModel != null) {
                            double cost = questModel.InitialCost;
                            if (cost < goldCurrency) {
                                // The button is only changed when its state flips, so repeated
                                // gold updates do not rewrite an unchanged button.
                                if (!button.selectQuestButton.interactable) {
                                    button.selectQuestButton.interactable = true;
                                    button.costImageBackground.color = Color.white;
                                }
                            }else {
                                if (button.selectQuestButton.interactable) {
                                    button.selectQuestButton.interactable = false;
                                    button.costImageBackground.color = DISABLED_BUTTON_COLOUR;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void onQuestUIClosed() {
            HideView();
        }

        private void onPreviousQuest() {
            int questIndex = questNodeController.QuestNodeModel.ZoneBasedIndex - 1;
            if (questIndex < 0) {
                // Wraps from the first node to the last; with 5 nodes, index 0 goes to 4.
                questIndex = currentZoneController.AllQuestNodeControllersInZone.Count - 1;
            }
            OnGoToQuest(questIndex);
        }

        private void onNextQuest() {
            int questCount = currentZoneController.AllQuestNodeControllersInZone.Count;
            int questIndex = questNodeController.QuestNodeModel.ZoneBasedIndex + 1;
            if (questIndex > questCount - 1) {
                // Wraps from the last node to the first; with 5 nodes, index 4 goes to 0.
                questIndex = 0;
            }
            OnGoToQuest(questIndex);
        }

        /// <summary>
        /// Must run before ShowView. It caches the visible zone's controller, which the turn timing
        /// and node navigation read later, and it builds the purchase buttons.
        /// </summary>
        public void SetQuestNodeController(QuestNodeController questNodeController) {
            this.questNodeController = questNodeController;
            currentZoneController = DIFramework.AppContext.Container.GetRegisteredInstance<WorldController>().VisibleZoneController;
            QuestUIPurchaseView questPurchaseView = questUIView.questPurchaseUIView;

            questPurchaseView.SetupPurchaseView(this.questNodeController.QuestNodeModel.AvailableQuestModels, currentZoneController.TurnDispatcher, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet);
            
            //Adding a new quest to the quest node
            for (int index = 0; index < questPurchaseView.createdSelectQuestButtons.Count; ++index) {
                // Only buttons without a subscriber get the handler, so repeated calls add no
                // duplicate handlers, while buttons newly cloned by SetupPurchaseView are still
                // hooked up.
                if(questPurchaseView.createdSelectQuestButtons[index].onQuestSelected == null) {
                    questPurchaseView.createdSelectQuestButtons[index].onQuestSelected += OnQuestIntiallyPurchased;
                } 
            }
        }

        public void ShowView() {
            var questModel = questNodeController.QuestNodeModel.CurrentQuestModel;

            if (questModel == null) {
                //QUEST HAS NOT BEEN PURCHASED
                if (questNodeController.QuestNodeModel.Unlocked) {
                    //SHOW PURCHASE UI
                    questUIView.ShowPurchaseQuestUIPanel();
                }else {
                    //SHOW LOCKED UI
                    questUIView.ShowLockedQuestUIPanel(questNodeController.QuestNodeModel);
                }
            }else {
                //QUEST HAS BEEN PURCHASED ALREADY
                nextLevelsCost = buyMultipleController.GetCostForQuestLevels(questModel, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet);
                // The cost is computed before the panel is shown because the upgrade panel
                // displays it.
                questUIView.ShowUpgradeQuestUIPanel(questNodeController, currentZoneController.TurnDispatcher.TurnDelaySec, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet, buyMultipleController.Multiplier, nextLevelsCost, questModel.QuestType);
                CheckUpgradesMaxed();
            }
            // The current slider position becomes the baseline, so the special confirm button
            // stays disabled until the slider is moved.
            currentSliderSetValue = questUIView.questUpgradeUIView.QuestSpecialSlider.value;

            // This subscription is removed in completeQuestNodeInteraction, which keeps one
            // subscription per open panel.
            buyMultipleController.MultiplierChanged += onMultiplierChanged;
            CheckIfEnoughMoneyToPurchase(playerModel.InventoryModel.GoldCurrencyAmount);
            ViewShown?.Invoke(this);
            RequestFocus?.Invoke(this, true);
        }

        public void HideView(bool gamePaused = false) {
            // The node is cleared first, so nothing after this point can use questNodeController.
            completeQuestNodeInteraction();
            questUIView.HideView();
            new HideQuestUICMD(this).Execute();//close the view if it was not already closed
            ViewHidden?.Invoke(this);
        }

        /// <summary>
        /// After this runs, GetQuestNodeIndex and the click handlers need a node set again.
        /// </summary>
        private void completeQuestNodeInteraction() {
            buyMultipleController.MultiplierChanged -= onMultiplierChanged;
            questNodeController = null;
        }

        public int GetQuestNodeIndex() {
            return questNodeController.QuestNodeModel.ZoneBasedIndex;
        }

        private void OnQuestIntiallyPurchased(QuestModel questModel) {
            // The purchase runs first because the prerequisite update and the special-quest check
            // below read the newly set CurrentQuestModel.
            new PurchaseQuestCMD(questNodeController.QuestNodeModel, questModel).Execute();
            new UpdateQuestNodePrereqsCMD(currentZoneController, questNodeController.QuestNodeModel).Execute();
            var questNodeModel = questNodeController.QuestNodeModel;

            if(questNodeModel.CurrentQuestModel.QuestType == QuestType.Special) {
                for (int index = 0; index < questNodeModel.CurrentQuestModel.QuestAbilityDataPairs.Length; ++index) {
                    var questDataPair = questNodeModel.CurrentQuestModel.QuestAbilityDataPairs[index];
                    // The rally caps are updated once for the first RallyPoint ability found;
                    // break stops the scan.
                    if(questDataPair.QuestAbilityType == QuestAbilityType.RallyPoint) {
                        UpdateRallyNodeCapsSCMD.UpdateRallyQuest(questNodeModel, currentZoneController.ZoneModel, -1);
                        break;
                    }
                }
            }

            nextLevelsCost = buyMultipleController.GetCostForQuestLevels(questNodeController.QuestNodeModel.CurrentQuestModel, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet);
            CheckIfEnoughMoneyToPurchase(playerModel.InventoryModel.GoldCurrencyAmount);
            questUIView.ShowUpgradeQuestUIPanel(questNodeController, currentZoneController.TurnDispatcher.TurnDelaySec, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet, buyMultipleController.Multiplier, nextLevelsCost, questModel.QuestType);
            currentSliderSetValue = questUIView.questUpgradeUIView.QuestSpecialSlider.value;
            CheckUpgradesMaxed();
        }

        private void OnQuestUpgradedClicked() {
            // The cached nextLevelsCost is passed, so the charge matches the cost the player saw.
            // Afterwards the cost is recomputed for the new level before buttons and panel are
            // refreshed.
            new PurchaseQuestUpgradeCMD(questNodeController.QuestNodeModel.CurrentQuestModel, buyMultipleController.Multiplier, nextLevelsCost, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet).Execute();
            new UpdateQuestNodePrereqsCMD(currentZoneController, questNodeController.QuestNodeModel).Execute();
            nextLevelsCost = buyMultipleController.GetCostForQuestLevels(questNodeController.QuestNodeModel.CurrentQuestModel, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet);
            CheckIfEnoughMoneyToPurchase(playerModel.InventoryModel.GoldCurrencyAmount);
            questUIView.questUpgradeUIView.SetupUpgradeView(questNodeController, currentZoneController.TurnDispatcher.TurnDelaySec, questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet, buyMultipleController.Multiplier, nextLevelsCost);
            CheckUpgradesMaxed();
        }

        private void OnQuestSpecialConfirmButtonClicked() {
            currentSliderSetValue = questUIView.questUpgradeUIView.QuestSpecialSlider.value;
            questUIView.questUpgradeUIView.QuestSpecialConfirmButton.interactable = false;
            // The slider value is floored to a whole level, so 3.7 applies level 3.
            questNodeController.QuestNodeModel.CurrentQuestModel.SetLevelAndPrestigeMultipliersSet((int)Math.Floor(questUIView.questUpgradeUIView.QuestSpecialSlider.value), questNodeController.QuestNodeModel.ZonePrestigeMultipliersSet);
        }

        private void OnQuestSpecialSliderValueChanged(float newValue) {
            // The button enables when the new value differs from the applied baseline and disables
            // again if the slider returns to it.
            questUIView.questUpgradeUIView.QuestSpecialConfirmButton.interactable = (currentSliderSetValue != newValue);
            // Shown as the slider value plus one, so a slider value of 4 displays 5.
            questUIView.questUpgradeUIView.QuestSpecialText.text = (newValue+1).ToString();
        }

        private void OnQuestDestroyed() {
            // This only opens the confirmation; the quest is cleared in OnConfirmDestroy.
            questUIView.ShowConfirmDestroyUIPanel();
        }

        private void OnGoToQuest(int zoneBasedIndex) {
            // The node is detached and the child panels are hidden before the new node, taken by
            // index from the zone's list, is passed to ShowQuestUICMD.
            completeQuestNodeInteraction();
            questUIView.HideUIChildren();
            var newQuestNodeController = currentZoneController.AllQuestNodeControllersInZone[zoneBasedIndex];
            new ShowQuestUICMD(newQuestNodeController, newQuestNodeController.QuestNodeZoneView, true).Execute();
        }

        private void CheckUpgradesMaxed() {
            // Requires a purchased quest. Special quests always show the max state, and other
            // quests show it once Level reaches MaxLevel - 1, so with MaxLevel 50, level 49 counts
            // as maxed.
            if (questNodeController.QuestNodeModel.CurrentQuestModel.QuestType == QuestType.Special ||
                (questNodeController.QuestNodeModel.CurrentQuestModel.Level >= questNodeController.QuestNodeModel.CurrentQuestModel.MaxLevel - 1)) {
                questUIView.questUpgradeUIView.UpgradeQuestButton.gameObject.SetActive(false);
                questUIView.questUpgradeUIView.maxLevelReached.SetActive(true);
            }else {
                questUIView.questUpgradeUIView.UpgradeQuestButton.gameObject.SetActive(true);
                questUIView.questUpgradeUIView.maxLevelReached.SetActive(false);
            }
        }

        private void OnTutorialStepComplete() {
            // Previous and next stay disabled until the CLOSE_QUEST_UI_3 step is complete; this is
            // re-evaluated after each completed step.
            bool isQuestUIOpen = playerModel.TutorialProgressData.IsStepComplete(TutorialStep.CLOSE_QUEST_UI_3);

            questUIView.PreviousQuestButton.interactable = isQuestUIOpen;
            questUIView.NextQuestButton.interactable = isQuestUIOpen;
        }
    }
}
