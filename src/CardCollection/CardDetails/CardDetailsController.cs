/*
 * Drives the card details panel: it shows a card's stats, where it is equipped, its upgrade
 * progress and its upgrade cost, and it handles the eject, upgrade and close buttons.
 * SetupAndShowDetailsView stores the card, fills in the panel, spawns the card mesh and subscribes
 * onUpdate. onUpdate then refreshes the gold display and the upgrade button every 0.3 seconds of
 * unscaled time. An upgrade stops that polling, calls the card upgrade service and waits for its
 * callback. On success, the callback applies the new level, charges the gold priced earlier by
 * SetDetailInformation, saves, and resumes polling after an extra one-second delay. Close destroys
 * the spawned mesh and stops the polling.
 */
using System;
using DG.Tweening;
using DIFramework;
using Currency;
using Inventory;
using Inventory.BuffCards;
using Inventory.BuffCards.Commands;
using Inventory.Buffs;
using Inventory.Buffs.Commands;
using Inventory.Guildians;
using Inventory.Localization;
using Net.Services.Cards;
using Player;
using SaveGame;
using Sounds;
using UniRx;
using UnityEngine;
using UpdateDispatch;
using Utils;
using World;
using UnityEngine.Events;


namespace CardCollection.CardDetails
{
    public class CardDetailsController
    {
        /// <summary>
        /// Raised with the shown card when its eject button is pressed; the scene controller
        /// forwards it to the slots controller.
        /// </summary>
        public event Action<BuffCardItemModel> CardEjected;

        private CardDetailsView cardDetailsView;

        private InventoryModel inventoryModel;
        private UpdateDispatcher updateDispatcher;
        private WorldModel worldModel;
        private ItemLocalizationController itemLocalizationController;

        public SaveGameController saveGameController;
        private CardUpgradeService cardUpgradeService;
        private CurrencyData currencyData;

        private BuffCardItemModel buffCardItemModel;
        private ItemCardView itemCardView;

        private const float UPDATE_GOLD_TIME_CHECK = 0.3f;
        private const float POST_UPGRADE_BUTTON_DELAY_SEC = 1f;

        /// <summary>
        /// Price of the next upgrade, set by SetDetailInformation from the card's current level and
        /// deducted once the upgrade succeeds.
        /// </summary>
        private double costToUpgradeCard = 0;

        /// <summary>
        /// Unscaled-time threshold that onUpdate waits for before it checks the upgrade conditions
        /// again.
        /// </summary>
        private float nextUpdateTime;

        public CardDetailsController(CardDetailsView cardDetailsView)
        {
            this.cardDetailsView = cardDetailsView;
            inventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            cardUpgradeService = AppContext.Container.GetRegisteredInstance<CardUpgradeService>();
            updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
            worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
            itemLocalizationController = AppContext.Container.GetRegisteredInstance<ItemLocalizationController>();
            saveGameController = AppContext.Container.GetRegisteredInstance<SaveGameController>();

            this.cardDetailsView.UpgradeCardButton.onClick.AddListener(UpgradeCardClicked);
            this.cardDetailsView.EjectCardButton.onClick.AddListener(EjectButtonClicked);
            this.cardDetailsView.CloseViewButton.onClick.AddListener(OnCloseClicked);

            // Gold currency data, used here only to append its glyph to the cost text.
            currencyData = CurrencyConstants.GetCurrencyDataByCode("GC");
        }

        public void Destroy()
        {
            cardDetailsView.UpgradeCardButton.onClick.RemoveAllListeners();
            cardDetailsView.EjectCardButton.onClick.RemoveAllListeners();
            cardDetailsView.CloseViewButton.onClick.RemoveAllListeners();

            CardEjected = null;
            updateDispatcher.Updated -= onUpdate;
        }

        private void OnCloseClicked()
        {
            // Destroys the mesh handed over by onCardLoadedComplete, which must already have run.
            GameObject.Destroy(itemCardView.gameObject);
            updateDispatcher.Updated -= onUpdate;
            cardDetailsView.gameObject.SetActive(false);
        }

        private void EjectButtonClicked()
        {
            if (CardEjected != null)
            {
                CardEjected(buffCardItemModel);
            }
            // Once the card is ejected the panel shows it as not equipped and disables the button,
            // so it cannot be ejected again.
            cardDetailsView.EjectCardButton.interactable = false;
            cardDetailsView.SetEquippedCardLocation(null);
        }

        private void UpgradeCardClicked()
        {
            // Polling stops during the request so that CheckUpgradeButtonConditions cannot turn
            // the upgrade button back on while the request is pending. Close is also blocked until
            // the callback arrives.
            updateDispatcher.Updated -= onUpdate;

            cardDetailsView.UpgradeCardButton.interactable = false;
            cardDetailsView.CloseViewButton.interactable = false;

            SoundController.PlaySoundClip("UpgradeCard");

            // Example: a card at zero-based level 2 requests level 3, with the card count that
            // level requires.
            int nextZeroBasedLevel = buffCardItemModel.BuffModel.Level_ZeroBased + 1;
            cardUpgradeService.UpgradeBuffCardLevel(
                OnUpgradeCardComplete,
                buffCardItemModel.ID,
                buffCardItemModel.InstanceID,
                nextZeroBasedLevel,
                BuffModel.GetNumRequiredCardsForZeroBasedLevel(nextZeroBasedLevel)
            );
        }

        /// <summary>
        /// An empty or null result counts as failure: only the close button is re-enabled, and the
        /// card, gold and save stay unchanged.
        /// </summary>
        private void OnUpgradeCardComplete(string result)
        {
            cardDetailsView.CloseViewButton.interactable = true;

            if (string.IsNullOrEmpty(result))
            {
                Debug.LogError("Error when upgrading card information.");
                return;
            }

            UpgradeAndReApplyItemBuffSCMD.Execute(buffCardItemModel, buffCardItemModel.BuffModel.Level_ZeroBased + 1);
            itemLocalizationController.LocalizeItemModel(buffCardItemModel); // Make some display strings for the new values.
            this.itemCardView.SetTitle(buffCardItemModel.Name);
            this.itemCardView.SetDescription(buffCardItemModel.Description);

            MessageBroker.Default.Publish(new CardUpgradedEvent(
                buffCardItemModel,
                buffCardItemModel.BuffModel.Level_ZeroBased + 1
            ));

            // The deduction has to run before SetDetailInformation, which replaces
            // costToUpgradeCard with the price of the following level.
            inventoryModel.GoldCurrencyAmount -= costToUpgradeCard;

            cardDetailsView.PlayUpgradeParticlesAndAnimation();

            saveGameController.SaveGame();
            SetDetailInformation();

            // With these constants the next check runs 1.3 seconds after the upgrade, which also
            // re-enables the upgrade button if conditions allow.
            nextUpdateTime = Time.unscaledTime + UPDATE_GOLD_TIME_CHECK + POST_UPGRADE_BUTTON_DELAY_SEC; // Add a delay
            updateDispatcher.Updated += onUpdate;
        }

        private void onUpdate()
        {
            if (Time.unscaledTime < nextUpdateTime)
                return;
            
            nextUpdateTime = Time.unscaledTime + UPDATE_GOLD_TIME_CHECK;
            CheckUpgradeButtonConditions();
        }

        /// <summary>
        /// Ownership and slot decide which parts of the panel appear. An unowned card shows only
        /// the not-owned text, and the eject button is active only when a slot holds the card. Each
        /// call adds onUpdate to the dispatcher, and close removes it.
        /// </summary>
        public void SetupAndShowDetailsView(BuffCardItemModel buffCardItemModel, BuffCardSlotItemModel buffCardSlotItemModel, bool playerOwned)
        {
            if (buffCardSlotItemModel != null && !playerOwned)
                throw new Exception("A player cannot equip a card they don't own.");

            this.buffCardItemModel = buffCardItemModel;

            cardDetailsView.UpgradeDetailsContainer.SetActive(playerOwned);
            cardDetailsView.NotOwnedTextGameObject.SetActive(!playerOwned);

            if (playerOwned)
            {
                SetDetailInformation();
                CheckUpgradeButtonConditions();
            }

            cardDetailsView.EjectCardButton.interactable = (buffCardSlotItemModel != null);

            cardDetailsView.EquippedLocationObject.SetActive(playerOwned);
            if (buffCardSlotItemModel != null)
            {
                // The first target type of the slot picks the label: a guildian slot shows the
                // card's guildian subtype name, and other slots show the title of their first
                // target zone. A null location makes the view show the localized not-equipped
                // text.
                if (buffCardSlotItemModel.BuffTargetTypes[0] == BuffTargetType.GuildianType)
                {
                    cardDetailsView.SetEquippedCardLocation(buffCardItemModel.BuffModel.BuffTargetSubType.GetSubTypeValue<GuildianType>().ToString()); //Subtype for guildians is the Guildian Type
                }
                else
                {
                    cardDetailsView.SetEquippedCardLocation(worldModel.GetZoneModelByID(buffCardSlotItemModel.TargetZoneIDs[0]).zoneTitle); //First zone in the list...
                }
            } else
            {
                cardDetailsView.SetEquippedCardLocation(null);
            }

            // Spawns the card mesh under MeshContainer on the collection's render layer. The view
            // reference arrives later through onCardLoadedComplete.
            SpawnBuffCardViewCMD spawnViewCMD = new SpawnBuffCardViewCMD(buffCardItemModel, CardCollectionSceneView.RENDER_LAYER_NAME, 0, cardDetailsView.MeshContainer.transform, onCardLoadedComplete);
            spawnViewCMD.Execute();

            updateDispatcher.Updated += onUpdate;
            cardDetailsView.gameObject.SetActive(true);
        }

        private void onCardLoadedComplete(ItemCardView itemCardView, BuffCardItemModel buffCardItemModel)
        {
            this.itemCardView = itemCardView;
            this.itemCardView.SetRimEffectEnabled(false);
        }

        /// <summary>
        /// The next-level text comes from a clone whose level is raised by one and then localized,
        /// so the shown card's own model is never changed. The cost uses the current zero-based
        /// level: for example a Common card at level 0 costs 1.0E4 to upgrade.
        /// </summary>
        private void SetDetailInformation()
        {
            cardDetailsView.CurrentCardStatsText.text = buffCardItemModel.Name;
            BuffCardItemModel nextModel = buffCardItemModel.Clone() as BuffCardItemModel;
            nextModel.BuffModel.Level_ZeroBased++;

			itemLocalizationController.LocalizeItemModel(nextModel); // Make some display strings for the new values.
            cardDetailsView.NewCardStatsText.text = nextModel.Name;
            costToUpgradeCard = CardCollectionConstants.GetGoldForRarityAndLevel(buffCardItemModel.RarityType, buffCardItemModel.BuffModel.Level_ZeroBased);
            string costText = NumberUtils.GetSuffixedStringFromNumber(costToUpgradeCard, 2) + " " + currencyData.GetFormattedGlyph();
            cardDetailsView.UpgradeCostText.text = costText;

            BuffCardLevelProgressData bclpd = buffCardItemModel.GetLevelProgressData();
            cardDetailsView.SetUpgradeProgress(bclpd, buffCardItemModel);
        }

        /// <summary>
        /// The card requirement holds only when normalized progress is exactly 1. The gold
        /// requirement compares the live balance against the cached cost.
        /// </summary>
        private void CheckUpgradeButtonConditions()
        {
            BuffCardLevelProgressData bclpd = buffCardItemModel.GetLevelProgressData();

            double bank = inventoryModel.GoldCurrencyAmount;
            cardDetailsView.GoldCurrencyText.text = NumberUtils.GetSuffixedStringFromNumber(bank, 2) + CurrencyConstants.GetCurrencyDataByCode("GC").GetFormattedGlyph();

            bool hasEnoughGold = bank >= costToUpgradeCard;
            bool hasEnoughCards = bclpd.NormalizedProgress == 1;
            cardDetailsView.SetUpgradable(hasEnoughGold, hasEnoughCards);
        }
    }
}
