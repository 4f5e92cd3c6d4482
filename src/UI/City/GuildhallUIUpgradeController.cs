/*
 * Drives the guildhall upgrade panel by reading costs from GuildhallCostsController, the player's
 * gold and gems from PlayerModel and the buy multiplier from BuyMultipleController, then pushing
 * them into GuildhallUIUpgradeView. ShowView must run before any button is used, because it sets
 * the guildhall that every handler reads; HideView clears it, and after that the gold and cost
 * events change nothing. An upgrade click runs a command and then asks the costs controller to
 * recalculate, while the cost-updated events subscribed in the constructor redraw the panel when
 * they carry the shown guildhall. The gilding unlock and the two gilding toggles change flags on
 * the model, raise GildingStateChanged and lock the toggles until GildingService reports a save.
 * Tutorial progress can hold both upgrade buttons disabled between two steps.
 */
using System;

using DIFramework;

using Net.Services.Inventory;

using Player;

using Sounds;

using UnityEngine;

using UI.Commands;

using Utils;

using World.Zones.Guildhalls;

using Currency;

using Tutorial;

using BuyMultiple;

namespace UI.City
{
    public class GuildhallUIUpgradeController
    {
        /// <summary>
        /// Raised with the shown model after gilding is bought, but with null after either toggle
        /// changes, so subscribers must accept a null argument.
        /// </summary>
        public event Action<GuildhallModel> GildingStateChanged;

        public GuildhallUIUpgradeView GuildhallUIUpgradeView;

        private GuildhallCostsController guildhallCostsController;
        private PlayerModel playerModel;
        private BuyMultipleController buyMultipleController;
        private GildingService gildingService;

        /// <summary>
        /// The guildhall on screen, or null before ShowView and after HideView. The affordability
        /// check and the cost handler test for null, but the click and toggle handlers use it
        /// directly, so they rely on the panel being shown.
        /// </summary>
        private GuildhallModel guildhallModel;

        public GuildhallUIUpgradeController(GuildhallUIUpgradeView guildhallUIUpgradeView, GuildhallCostsController guildhallCostsController)
        {
            GuildhallUIUpgradeView = guildhallUIUpgradeView;

            this.guildhallCostsController = guildhallCostsController;
            // Both cost events share one handler, which redraws the spawn and capacity rows
            // together whichever cost changed.
            this.guildhallCostsController.GuildhallCapacityCostUpdated += onGuildhallCostUpdated;
            this.guildhallCostsController.GuildhallSpawnCostUpdated += onGuildhallCostUpdated;

            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            // The event passes the new gold total, which is compared against both upgrade costs.
            playerModel.InventoryModel.GoldCurrencyAmountUpdated += CheckIfEnoughMoneyToPurchase;

            buyMultipleController = AppContext.Container.GetRegisteredInstance<BuyMultipleController>();

            gildingService = AppContext.Container.GetRegisteredInstance<GildingService>();
            gildingService.GildingDataSaved += onGildingDataSaved;
            gildingService.GildingDataReset += onGildingDataReset; 

            GuildhallUIUpgradeView.UpgradeSpawnTimeButton.onClick.AddListener(OnUpgradeSpawnTime);
            GuildhallUIUpgradeView.UpgradeCapacityButton.onClick.AddListener(OnUpgradeCapacity);
            GuildhallUIUpgradeView.UnlockGildingBonusesButton.onClick.AddListener(onUnlockGildingBonusesClicked);
            GuildhallUIUpgradeView.ConfirmPurchaseGildingButton.onClick.AddListener(OnConfirmGildingClicked);
            GuildhallUIUpgradeView.GoToStoreButton.onClick.AddListener(OnGoToStoreClicked);
            GuildhallUIUpgradeView.GildMaxCapacityToggle.onValueChanged.AddListener(OnGildMaxCapacityToggled);
            GuildhallUIUpgradeView.GildDoubleSpawnToggle.onValueChanged.AddListener(OnGildSpawnTimeToggled);

            // Subscribe first and then run the handler once, so a tutorial already outside the
            // blocked window evaluates the buttons now and unsubscribes at once.
            playerModel.TutorialProgressData.CompletedStep += OnTutorialStepComplete;
            OnTutorialStepComplete();
        }

        private void onUnlockGildingBonusesClicked()
        {
            // The blocker goes up before either popup. Confirm, go-to-store or the view's close
            // button takes it down again.
            GuildhallUIUpgradeView.InputBlockerPopupContainer.SetActive(true);
            // Gems are compared here, not gold. For example, with 50 gems a cost of 50 opens the
            // confirm popup, while 49 gems opens the store popup.
            if (playerModel.InventoryModel.GemsCurrencyAmount >= guildhallModel.GildingUnlockCost)
            {
                GuildhallUIUpgradeView.ConfirmPopupContainer.SetActive(true);
            }
            else
            {
                GuildhallUIUpgradeView.GoToStorePopupContainer.SetActive(true);
            }
        }

        private void OnConfirmGildingClicked()
        {
            GuildhallUIUpgradeView.InputBlockerPopupContainer.SetActive(false);
            GuildhallUIUpgradeView.ConfirmPopupContainer.SetActive(false);
            // Unlocking switches on both bonuses along with the unlock flag, so the toggles start
            // in the on position.
            guildhallModel.HasUnlockedGilding = true;
            guildhallModel.HasGildedMaxCapacity = true;
            guildhallModel.HasGildedDoubleSpawn = true;
            // Passing true for unlocked hides the unlock button and shows both toggles. Their isOn
            // values already match the model, so the toggle handlers return early.
            GuildhallUIUpgradeView.SetGildingViewStates(true, guildhallModel.GildingUnlockCost, true, true, guildhallModel.GetGildedAdditionalCapacity());

            if (GildingStateChanged != null)
            {
                GildingStateChanged.Invoke(guildhallModel);
            }
            SoundController.PlaySoundClip("Cash Spent");
            // The toggles stay locked until GildingService raises GildingDataSaved, which leads
            // onGildingDataSaved to re-enable them after the view's delay.
            GuildhallUIUpgradeView.SetGildingInteractable(false);
        }

        private void OnGoToStoreClicked()
        {
            GuildhallUIUpgradeView.InputBlockerPopupContainer.SetActive(false);
            GuildhallUIUpgradeView.GoToStorePopupContainer.SetActive(false);

            new ShowStoreUICMD(true, true).Execute();
        }

        private void OnGildSpawnTimeToggled(bool isOn)
        {
            // SetGildingViewStates assigns isOn, which fires onValueChanged when the value
            // changes. Because the model already holds that value, this guard stops a redundant
            // event and lock.
            if (guildhallModel.HasGildedDoubleSpawn == isOn)
            {
                return;
            }

            guildhallModel.HasGildedDoubleSpawn = isOn;
            if (GildingStateChanged != null)
            {
                GildingStateChanged.Invoke(null);
            }
            // Each change locks both toggles until the next GildingDataSaved.
            GuildhallUIUpgradeView.SetGildingInteractable(false);
        }

        private void OnGildMaxCapacityToggled(bool isOn)
        {
            if (guildhallModel.HasGildedMaxCapacity == isOn)
            {
                return;
            }

            guildhallModel.HasGildedMaxCapacity = isOn;
            if (GildingStateChanged != null)
            {
                GildingStateChanged.Invoke(null);
            }
            GuildhallUIUpgradeView.SetGildingInteractable(false);
        }

        private void onGildingDataSaved()
        {
            GuildhallUIUpgradeView.SetGildingInteractable(true);
        }

        private void onGildingDataReset()
        {
            GuildhallUIUpgradeView.SetGildingInteractable(false);
        }

        private void onGuildhallCostUpdated(GuildhallModel guildhallModel)
        {
            // The costs controller reports changes for any guildhall, so only the one on screen is
            // redrawn.
            if (guildhallModel == this.guildhallModel)
            {
                // The multiplier is passed as the level count, so it drives both the preview value
                // and the "(xN)" prefix in the view.
                GuildhallUIUpgradeView.SetSpawnValues(guildhallModel, guildhallCostsController.GetSpawnTimeCostForGuildhall(guildhallModel), buyMultipleController.Multiplier);
                GuildhallUIUpgradeView.SetCapacityValues(guildhallModel, guildhallCostsController.GetCapacityCostForGuildhall(guildhallModel), buyMultipleController.Multiplier);
                CheckIfEnoughMoneyToPurchase(playerModel.InventoryModel.GoldCurrencyAmount);
            }
        }

        public void ShowView(GuildhallModel guildhallModel)
        {
            this.guildhallModel = guildhallModel;
            // The argument order is capacity cost, capacity levels, spawn cost, spawn levels, and
            // the same multiplier serves as both level counts.
            GuildhallUIUpgradeView.SetInitialValues(guildhallModel, guildhallCostsController.GetCapacityCostForGuildhall(guildhallModel), buyMultipleController.Multiplier, guildhallCostsController.GetSpawnTimeCostForGuildhall(guildhallModel), buyMultipleController.Multiplier);
            GuildhallUIUpgradeView.gameObject.SetActive(true);
            // Affordability is set after the values are drawn, because the view's setters only
            // show or hide the buttons, not their interactable state.
            CheckIfEnoughMoneyToPurchase(playerModel.InventoryModel.GoldCurrencyAmount);

            // Gilding is offered only after the OPEN_CHEST_7 tutorial step. Otherwise the unlock
            // button is hidden and the toggle states are left untouched.
            if (playerModel.TutorialProgressData.IsStepComplete(TutorialStep.OPEN_CHEST_7))
            {
                GuildhallUIUpgradeView.UnlockGildingBonusesButton.gameObject.SetActive(true);
                GuildhallUIUpgradeView.SetGildingViewStates(guildhallModel.HasUnlockedGilding, guildhallModel.GildingUnlockCost, guildhallModel.HasGildedDoubleSpawn, guildhallModel.HasGildedMaxCapacity, guildhallModel.GetGildedAdditionalCapacity());
            }
            else
            {
                GuildhallUIUpgradeView.UnlockGildingBonusesButton.gameObject.SetActive(false);
            }
        }

        public void HideView()
        {
            // With the model cleared, later gold and cost events no longer touch the buttons.
            guildhallModel = null;
            GuildhallUIUpgradeView.gameObject.SetActive(false);
        }

        public void OnUpgradeSpawnTime()
        {
            // The cost is read before the command runs, so the command receives the price of the
            // current level. The recalculation below then prices the next level.
            UpgradeGuildhallSpawnTimeCMD upgradeSpawnCMD = new UpgradeGuildhallSpawnTimeCMD(guildhallModel, guildhallCostsController.GetSpawnTimeCostForGuildhall(guildhallModel));
            upgradeSpawnCMD.Execute();

            guildhallCostsController.UpdateSpawnTurnsCostForGuildhall(guildhallModel);
        }

        public void OnUpgradeCapacity()
        {
            UpgradeGuildhallCapacityCMD upgradeMaxCapacityCMD = new UpgradeGuildhallCapacityCMD(guildhallModel, guildhallCostsController.GetCapacityCostForGuildhall(guildhallModel));
            upgradeMaxCapacityCMD.Execute();

            guildhallCostsController.UpdateCapacityCostForGuildhall(guildhallModel);
        }

        private void CheckIfEnoughMoneyToPurchase(double newCurrencyAmount)
        {
            if (guildhallModel != null)
            {
                // A button is interactable only when the tutorial does not block it and its cost
                // is no more than the gold. For example, a cost of 1200 with 1000 gold disables
                // the button.
                bool interactable = !AreUpgradeButtonDisabled();
                GuildhallUIUpgradeView.UpgradeCapacityButton.interactable = interactable && guildhallCostsController.GetCapacityCostForGuildhall(guildhallModel) <= newCurrencyAmount;
                GuildhallUIUpgradeView.UpgradeSpawnTimeButton.interactable = interactable && guildhallCostsController.GetSpawnTimeCostForGuildhall(guildhallModel) <= newCurrencyAmount;
            }
        }

        private bool AreUpgradeButtonDisabled()
        {
            // The blocked window opens once OPEN_CITY_TO_UPGRADE_19 is complete and closes when
            // SET_MULTIPLIER_21 completes. Before step 19 the buttons are not blocked.
            return playerModel.TutorialProgressData.IsStepComplete(TutorialStep.OPEN_CITY_TO_UPGRADE_19) 
                && !playerModel.TutorialProgressData.IsStepComplete(TutorialStep.SET_MULTIPLIER_21);
        }

        private void OnTutorialStepComplete()
        {
            // The handler unsubscribes the first time the window is closed, which happens already
            // at construction if step 19 has not been reached. Every affordability check still
            // consults the window.
            if (!AreUpgradeButtonDisabled())
            {
                CheckIfEnoughMoneyToPurchase(playerModel.InventoryModel.GoldCurrencyAmount);
                playerModel.TutorialProgressData.CompletedStep -= OnTutorialStepComplete;
            }
        }
    }
}
