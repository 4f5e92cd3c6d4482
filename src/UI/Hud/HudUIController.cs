/*
 * Drives the main HUD: it wires each HUD button to the command that opens its screen, keeps gold,
 * gems, unused star points and chest count on screen, and enables buttons by tutorial progress.
 * The constructor does all setup from the app container's update dispatcher, world, save and
 * player models, then builds the level-up controller, hands the buy-multiple button to its
 * controller, sets up news and turns the quest panel on. Gold is polled on the update tick every
 * 0.1 s, while the other values follow inventory events. Three layout methods switch which HUD
 * containers are active for the purchase, full and map views.
 */
using System;
using System.Collections.Generic;
using Inventory;
using Inventory.Chests;
using Inventory.ZoneKeys;
using Player;
using UnityEngine;
using UnityEngine.UI;
using World;
using World.Zones;

using UI.Commands;
using UnityEngine.Purchasing;
using SaveGame;

namespace UI.Hud
{
    public class HudUIController : IUIController
    {
        public HudUIView HudUIView;
        public HudUILevelUpController HudUILevelUpController;

        public event Action<IUIController, bool> RequestFocus;
        public event Action<IUIController> ViewShown;
        public event Action<IUIController> ViewHidden;
        /// <summary>
        /// Visibility follows the view's own GameObject, while ShowView and HideView toggle the HUD
        /// canvas object.
        /// </summary>
        public bool IsViewVisible => HudUIView.gameObject.activeSelf;
        public UIViewType UIViewType => UIViewType.Hud;

        /// <summary>
        /// PlayerPrefs key holding the title of the last news item the player closed.
        /// </summary>
        private const string NEWS_VIEWED_TITLE_PROP = "NewsViewedVersion";
        private const float GOLD_UPDATE_FREQUENCY_SEC = 0.1f;

        private UpdateDispatch.UpdateDispatcher updateDispatcher;
        private WorldModel worldModel;
        private SaveGameController saveGameController;
        private PlayerModel playerModel;
        /// <summary>
        /// Scaled seconds since gold was last pushed to the view.
        /// </summary>
        private float goldUpdateTimer;
        private bool extraOptionsOpen;
        /// <summary>
        /// Starts false, so the constructor's call to onQuestUIClicked turns the quest panel
        /// background on.
        /// </summary>
        private bool showQuestUI;

        public HudUIController(HudUIView hudUIView, BuyMultiple.BuyMultipleController buyMultipleController)
        {
            HudUIView = hudUIView;

            updateDispatcher = DIFramework.AppContext.Container.GetRegisteredInstance<UpdateDispatch.UpdateDispatcher>();
            updateDispatcher.Updated += onUpdate;

            worldModel = DIFramework.AppContext.Container.GetRegisteredInstance<WorldModel>();
            saveGameController = DIFramework.AppContext.Container.GetRegisteredInstance<SaveGameController>();
            playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>();

            // Gold is set once here and then refreshed by polling in onUpdate; gems get an event
            // handler plus one direct call to show the current value.
            HudUIView.SetGoldAmount(playerModel.InventoryModel.GoldCurrencyAmount);
            playerModel.InventoryModel.GemsCurrencyAmountUpdated += onGemsAmountUpdated;
            onGemsAmountUpdated(playerModel.InventoryModel.GemsCurrencyAmount);
            playerModel.InventoryModel.ItemAdded += onItemAdded;
            playerModel.InventoryModel.ItemRemoved += onItemRemoved;
            // Both star point events feed one handler, which ignores its argument and shows the
            // remaining unspent amount.
            playerModel.InventoryModel.TotalStarPointsCurrencyUpdated += UpdateUnusedStarPoints;
            playerModel.InventoryModel.StarPointsCurrencySpentUpdated += UpdateUnusedStarPoints;
            UpdateUnusedStarPoints(playerModel.InventoryModel.TotalStarPointsCurrency);

            HudUIView.EquipButton.onClick.AddListener(onCardCollectionClicked);
            HudUIView.MapCardCollectionButton.onClick.AddListener(onCardCollectionClicked);
            HudUIView.MapButton.onClick.AddListener(onGoToWorldMapClicked);
            HudUIView.VaultButton.onClick.AddListener(onChestVaultClicked);
            HudUIView.SaveButon.onClick.AddListener(onSaveClicked);
            HudUIView.MapVaultButton.onClick.AddListener(onChestVaultClicked);
            HudUIView.SettingsButton.onClick.AddListener(OpenSettingsClicked);
            HudUIView.TransmuteButton.onClick.AddListener(onTranmuteClicked);
            HudUIView.SkillPointsButton.onClick.AddListener(onSkillPointsClicked);
            HudUIView.DailyRewardsButton.onClick.AddListener(onDailyRewardsClicked);
            HudUIView.StoreButton.onClick.AddListener(onShopClicked);
            HudUIView.AdWatchAndBuffButton.AddWatchButton.onClick.AddListener(onAdWatchClicked);
            HudUIView.GemAreaButton.onClick.AddListener(onShopClicked);
            HudUIView.ExtraOptionsButton.onClick.AddListener(onExtraOptionsClicked);
            HudUIView.CloseExtraOptionsButton.onClick.AddListener(onExtraOptionsClicked);
            HudUIView.QuestUIButton.onClick.AddListener(onQuestUIClicked);
            HudUIView.SaveAndQuitButon.onClick.AddListener(onSaveAndQuitClicked);

            List<ItemModel> allChestItemTypes = playerModel.InventoryModel.GetAllItemsOfType<ChestItemModel>();
            // A null list is treated as having no chests.
            if(allChestItemTypes != null)
            {
                UpdateChestCount(allChestItemTypes);
            }
            else
            {
                hudUIView.SetPlayerChestCount(0);
            }

            HudUILevelUpController = new HudUILevelUpController(HudUIView.HudUILevelUpView, hudUIView);

            // Runs once now to set the initial button gating, then again on each completed
            // tutorial step.
            playerModel.TutorialProgressData.CompletedStep += OnTutorialStepComplete;
            OnTutorialStepComplete();

            buyMultipleController.SetButton(hudUIView.BuyMultipleButton, hudUIView.BuyMultipleButtonNumberText);

            // News is set up after the tutorial handler because that handler closes the news
            // panel; this order lets setupNews decide whether news is open at startup.
            setupNews();

            onQuestUIClicked();

            if(playerModel.RequiresApology)
            {
                hudUIView.ShowApology();
            }
        }

        private void onAdWatchClicked()
        {
            new Theatre.Commands.ShowTheatreSceneCMD().Execute();
        }

        private void onSaveAndQuitClicked()
        {
            // The local is declared first so the lambda can remove itself from onSaveCompleted
            // before quitting, leaving no handler behind.
            Action saveCompleted = null;
            saveCompleted = () =>
            {
                saveGameController.onSaveCompleted -= saveCompleted;
                Application.Quit();
            };
            saveGameController.onSaveCompleted += saveCompleted;
            saveGameController.SaveGame();
            HudUIView.PlaySaveAndQuitRotationAnim();
        }

        private void onSaveClicked()
        {
            saveGameController.SaveGame();
            HudUIView.PlaySaveIconRotationAnim();
        }

        private void onQuestUIClicked()
        {
            showQuestUI = !showQuestUI;
            World.Zones.Quests.QuestNodeDataView.SetQuestDataPanelBGActive(showQuestUI);
        }

        private void onSkillPointsClicked()
        {
            new GuildianRuins.Commands.ShowGuildianRuinsSceneCMD().Execute();
        }

        private void onDailyRewardsClicked()
        {
            new ShowDailiesUICMD(true, null).Execute();
        }
        private void setupNews()
        {
            string previouslyViewedNewsTitle = PlayerPrefs.GetString(NEWS_VIEWED_TITLE_PROP, null);
            string newsTitle = HudUIView.NewsPanel.NewsTitle;

            // News stays closed until tutorial step CLOSE_CITY_17 is done, or when the stored
            // title matches the current one; a new title, or none stored, shows it.
            if (!playerModel.TutorialProgressData.IsStepComplete(Tutorial.TutorialStep.CLOSE_CITY_17) || (!string.IsNullOrEmpty(previouslyViewedNewsTitle) && previouslyViewedNewsTitle == newsTitle))
            {
                HudUIView.CloseNews();
            }
            else
            {
                HudUIView.ShowNews();
            }

            HudUIView.CloseNewsButton.onClick.AddListener(onNewsClosed);
        }

        private void onShopClicked()
        {
            new ShowStoreUICMD(true, true).Execute();
        }

        private void OpenSettingsClicked()
        {
            new ShowSettingsUICMD().Execute();
        }

        private void onCardCollectionClicked()
        {
            new CardCollection.Commands.ShowCardCollectionSceneCMD().Execute();
        }

        private void onChestVaultClicked()
        {
            new ChestInventory.Commands.ShowChestInventorySceneCMD().Execute();
        }

        private void onTranmuteClicked()
        {
            new Transmute.Commands.ShowTransmuteSceneCMD().Execute();
        }

        private void onGoToWorldMapClicked()
        {
            // Opening the map clears the new-zone notification raised in onItemAdded.
            HudUIView.MapNotification.SetActive(false);
            new UI.Commands.ShowWorldMapUICMD().Execute();
        }

        private void onExtraOptionsClicked()
        {
            // The open and close buttons both route here, so the flag alone decides which way the
            // panel goes.
            if(extraOptionsOpen)
            {
                extraOptionsOpen = false;
                HudUIView.CloseExtraOptionsPanel();
            }
            else
            {
                extraOptionsOpen = true;
                HudUIView.OpenExtraOptionsPanel();
            }
        }

        private void onGemsAmountUpdated(int gemsAmount)
        {
            HudUIView.GemAmountText.text = gemsAmount.ToString();
        }

        public void ShowView()
        {
            HudUIView.HudUICanvas.gameObject.SetActive(true);
            ViewShown?.Invoke(this);
        }

        /// <summary>
        /// The canvas is hidden the same way whatever gamePaused holds.
        /// </summary>
        public void HideView(bool gamePaused = false)
        {
            HudUIView.HudUICanvas.gameObject.SetActive(false);
            ViewHidden?.Invoke(this);
        }

        public void SetPurchaseHudUI()
        {
            // Purchase layout keeps only the bottom bars and the buy-multiple button, with the map
            // layout hidden.
            HudUIView.LeftOptionsContainer.SetActive(false);
            HudUIView.RightOptionsContainer.SetActive(false);
            HudUIView.CornerBarsContainer.SetActive(false);
            HudUIView.ExtraOptionsContainer.SetActive(false);
            HudUIView.BottomBarsContainer.SetActive(true);
            HudUIView.BuyMultipleButton.gameObject.SetActive(true);

            HudUIView.MapViewLayout.SetActive(false);
        }

        public void SetFullHudUI()
        {
            HudUIView.LeftOptionsContainer.SetActive(true);
            HudUIView.RightOptionsContainer.SetActive(true);
            HudUIView.CornerBarsContainer.SetActive(true);
            HudUIView.ExtraOptionsContainer.SetActive(true);
            HudUIView.BottomBarsContainer.SetActive(true);
            HudUIView.BuyMultipleButton.gameObject.SetActive(true);

            HudUIView.MapViewLayout.SetActive(false);
        }

        public void SetMapHudUI()
        {
            // Map layout hides the side and corner containers and the buy-multiple button but
            // keeps extra options and the bottom bars.
            HudUIView.LeftOptionsContainer.SetActive(false);
            HudUIView.RightOptionsContainer.SetActive(false);
            HudUIView.CornerBarsContainer.SetActive(false);
            HudUIView.ExtraOptionsContainer.SetActive(true);
            HudUIView.BottomBarsContainer.SetActive(true);
            HudUIView.BuyMultipleButton.gameObject.SetActive(false);

            HudUIView.MapViewLayout.SetActive(true);
        }

        public void SetShowcaseItemID(string showcaseItemID)
        {
            // Passes the ID to the showcase button, which reads the bundle's remaining time from
            // the player model.
            HudUIView.ShowcasedItemButton.SetupShowcaseButton(showcaseItemID);
        }

        private void onNewsClosed()
        {
            // Storing the closed title makes setupNews keep this same news closed on later
            // launches until the title changes.
            PlayerPrefs.SetString(NEWS_VIEWED_TITLE_PROP, HudUIView.NewsPanel.NewsTitle);
        }

        private void onUpdate()
        {
            // Scaled deltaTime, so gold refreshes slow down or stop when Time.timeScale drops; the
            // timer resets to zero, dropping any excess.
            goldUpdateTimer += Time.deltaTime;
            if(goldUpdateTimer >= GOLD_UPDATE_FREQUENCY_SEC)
            {
                goldUpdateTimer = 0f;
                HudUIView.SetGoldAmount(playerModel.InventoryModel.GoldCurrencyAmount);
            }
        }

        private void onItemRemoved(ItemModel itemModel, int numRemoved)
        {
            // Removal reuses the add path, since that path only recounts chests or rechecks zone
            // keys from the current inventory.
            onItemAdded(itemModel);
        }

        private void onItemAdded(ItemModel itemModel)
        {
            if (itemModel is ChestItemModel)
            {
                List<ItemModel> allChestItemTypes = playerModel.InventoryModel.GetAllItemsOfType<ChestItemModel>();
                UpdateChestCount(allChestItemTypes);
            }
            else if (itemModel is ZoneKeyItemModel)
            {
                // The map notification is raised only for a key that opens a new zone: if another
                // key with a different ID has the same ZoneIndex, or that zone is an event zone,
                // it returns early. E.g. adding a zone-3 key while holding another zone-3 key
                // shows nothing.
                ZoneKeyItemModel added = itemModel as ZoneKeyItemModel;

                List<ItemModel> allZoneKeysItemTypes = playerModel.InventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();

                for (int i = 0; i < allZoneKeysItemTypes.Count; i++)
                {
                    ZoneKeyItemModel zoneKey = allZoneKeysItemTypes[i] as ZoneKeyItemModel;
                    if (zoneKey.ID == added.ID) continue;
                    
                    if (zoneKey.ZoneIndex == added.ZoneIndex)
                    {
                        return;
                    }
                }
                
                // A zone index with no matching zone model falls through and still shows the
                // notification.
                for (int i = 0; i < worldModel.AllZoneModels.Length; i++)
                {
                    ZoneModel model = worldModel.AllZoneModels[i];
                    if (model.ZeroBasedListIndex == added.ZoneIndex)
                    {
                        if (model.IsEventZone)
                        {
                            return;
                        }
                    }
                }

                HudUIView.MapNotification.SetActive(true);
            }
        }

        private void UpdateChestCount(List<ItemModel> allChestTypes)
        {

            int totalChests = 0;

            // The count is the sum of stack sizes, e.g. stacks of 2 and 3 chests show 5.
            for(int i = 0; i < allChestTypes.Count; i++)
            {
                totalChests += allChestTypes[i].StackedCount;
            }
            HudUIView.SetPlayerChestCount(totalChests);
        }

        private void UpdateUnusedStarPoints(int totalStarPoints)
        {
            HudUIView.SetUnusedStarPoints(playerModel.InventoryModel.StarPointsCurrencyRemaining);
        }

        private void OnTutorialStepComplete()
        {
            Tutorial.TutorialProgressData tutorialProgressData = playerModel.TutorialProgressData;

            HudUIView.VaultButton.interactable = tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.DEFEAT_BOSS_6);
            HudUIView.MapVaultButton.interactable = tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.DEFEAT_BOSS_6);
            HudUIView.MapCardCollectionButton.interactable = tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.DEFEAT_BOSS_6);
            HudUIView.EquipButton.interactable = tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.OPEN_CHEST_7);
            HudUIView.MapButton.interactable = tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.EQUIP_CARD_9);
            HudUIView.StoreButton.interactable = tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.OPEN_CHEST_7);
            HudUIView.AdWatchAndBuffButton.AddWatchButton.interactable = tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.OPEN_CHEST_7);
            HudUIView.GemAreaButton.interactable = tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.OPEN_CHEST_7);

            HudUIView.DailyRewardsButton.gameObject.SetActive(tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.OPEN_CHEST_7));

            // On each call news is closed and News and Transmute are disabled, then both buttons
            // are re-enabled only once CLOSE_CITY_17 is done.
            HudUIView.CloseNews();
            HudUIView.NewsButton.interactable = false;
            HudUIView.TransmuteButton.interactable = false;

            if(tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.CLOSE_CITY_17))
            {
                HudUIView.NewsButton.interactable = true;
                HudUIView.TransmuteButton.interactable = true;
            }

            HudUIView.SkillPointsButton.gameObject.SetActive(tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.PRESTIGE_CONFIRM_PRESTIGE_35));

            // After PRESTIGE_CONFIRM_PRESTIGE_35 the handler unsubscribes, so the gating set at
            // that point stays as it is.
            if (tutorialProgressData.IsStepComplete(Tutorial.TutorialStep.PRESTIGE_CONFIRM_PRESTIGE_35))
            {
                playerModel.TutorialProgressData.CompletedStep -= OnTutorialStepComplete;
            }
        }
    }
}
