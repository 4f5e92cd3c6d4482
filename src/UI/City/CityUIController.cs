/*
 * Runs the city screen for one city. ShowView needs a CityController set through
 * SetCityController; it builds the card slot views, hooks their click, eject and upgrade events,
 * gives every guildhall to the costs controller, watches equipped guildians and the player's gold,
 * then places card views and raises ViewShown and RequestFocus. HideView undoes those
 * subscriptions, clears cost and monitoring state and drops the CityController, so
 * SetCityController must be called again before the next ShowView. Clicking a slot stores it as
 * the current selection and opens a guildian picker, whose choice is equipped there. Upgrade
 * button states are refreshed after cost, gold, selection and upgrade changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DIFramework;
using Inventory.Guildians;
using UI.Commands;
using Player;
using World.Zones.Cities;
using World.Zones.Guildhalls;
using UI.City.Commands;
using Sounds;
using World.Commands;

namespace UI.City
{
    public class CityUIController : IUIController
    {
        #region events
        public event Action<IUIController, bool> RequestFocus;
        public event Action<IUIController> ViewHidden;
        public event Action<IUIController> ViewShown;
        #endregion events

        #region public properties
        public Vector3 OriginalCameraPosition;
        public CityUIView CityUIView;
        public UnityEngine.Camera CurrentZoneCamera;
        public UnityEngine.UI.GraphicRaycaster[] DisabledZoneCanvasRaycasters;

        public bool IsViewVisible
        {
            get { return isViewVisible; }
        }

        public UIViewType UIViewType
        {
            get { return UIViewType.City; }
        }
        #endregion public properties

        private PlayerModel playerModel;
        private GuildhallUIUpgradeController guildhallUIUpgradeController;
        /// <summary>
        /// Keyed by guildian ID so each guildian model gets one UpdateForced subscription, even
        /// when it sits in several guildhalls. HideView unsubscribes every entry and clears the
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, GuildianItemModel> monitoredGuildianIDToModel = new Dictionary<string, GuildianItemModel>();
        private CityController cityController;
        /// <summary>
        /// Assigned by ShowView and read by HideView and onGuildianUpdateForced, so HideView
        /// expects ShowView to have run first.
        /// </summary>
        private List<GuildhallCardSlotView> activeCardSlotViews;
        /// <summary>
        /// Set when a slot is clicked and read when the picker reports a choice, pairing the picker
        /// result with the slot that opened it.
        /// </summary>
        private GuildhallModel selectedGuildhallModel;
        private GuildhallCardSlotView selectedCardSlotView;
        private bool isViewVisible;
        private GuildhallCostsController guildhallCostsController;




        /// <summary>
        /// Hooks the close button and the cost and upgrade controllers once for this object's
        /// lifetime. Both cost events lead to the same refresh of the upgrade buttons.
        /// </summary>
        public CityUIController(CityUIView cityUIView)
        {
            this.CityUIView = cityUIView;
            this.CityUIView.CloseCityUIViewButton.onClick.AddListener(OnClosePressed);
            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            this.guildhallCostsController = new GuildhallCostsController();
            this.guildhallCostsController.AllCapacityCostsUpdated += onAllCostsUpdated;
            this.guildhallCostsController.AllSpawnCostsUpdated += onAllCostsUpdated;
            this.guildhallUIUpgradeController = new GuildhallUIUpgradeController(cityUIView.GuildhallUIUpgradeView, guildhallCostsController);
            this.guildhallUIUpgradeController.GuildhallUIUpgradeView.DoneUpgradeButton.onClick.AddListener(onDoneUpgradeClicked);
            this.guildhallUIUpgradeController.GildingStateChanged += onGildingStateChanged;
        }

        private void onAllCostsUpdated()
        {
            updateAllUpgradeButtonStates();
        }

        /// <summary>
        /// All three conditions must hold. For example, capacity 5 of max 5 with gilding unlocked
        /// but 3 spawn turns against a minimum of 2 still returns false, so the button is not shown
        /// as maxed.
        /// </summary>
        private bool CheckIfFullyUpgraded(GuildhallModel guildhallModel)
        {
            return guildhallModel.CurrentCapacity == guildhallModel.MaxCapacity &&
                guildhallModel.SpawnTurns == guildhallModel.MinSpawnTurns &&
                guildhallModel.HasUnlockedGilding;
        }

        public void SetCityController(CityController cityController)
        {
            this.cityController = cityController;
        }

        private void OnClosePressed()
        {
            HideView(false);
        }

        /// <summary>
        /// gamePaused is only passed on to HideCityUICMD, which calls onHideCityCompleted when it
        /// finishes.
        /// </summary>
        public void HideView(bool gamePaused)
        {
            this.guildhallCostsController.Clear();
            isViewVisible = false;
            CityUIView.CloseCityUIViewButton.interactable = false;
            guildhallUIUpgradeController.HideView();
            // From here on, ShowView throws until SetCityController is called again.
            cityController = null;

            for (int i = 0; i < activeCardSlotViews.Count; i++)
            {
                activeCardSlotViews[i].GuildianCardSlotClicked -= onGuildianCardSlotClicked;
                activeCardSlotViews[i].GuildianCardEjected -= onGuildianCardEjected;
                activeCardSlotViews[i].UpgradeGuildhallClicked -= onUpgradeGuildhallClicked;
            }

            foreach (KeyValuePair<string, GuildianItemModel> pair in this.monitoredGuildianIDToModel)
            {
                pair.Value.UpdateForced -= onGuildianUpdateForced;
            }

            monitoredGuildianIDToModel.Clear();

            // The currency handler calls updateAllUpgradeButtonStates, which reads cityController;
            // that field is now null, so the handler must be removed here.
            playerModel.InventoryModel.GoldCurrencyAmountUpdated -= onPlayerCurrencyUpdated;

            new HideCityUICMD(this, gamePaused, onHideCityCompleted).Execute();

            if (ViewHidden != null)
            {
                ViewHidden(this);
            }
        }

        private void onHideCityCompleted()
        {
            // Clearing the slot views waits for the hide command's callback instead of happening
            // inside HideView.
            CityUIView.GuildhallCollectionView.Clear();
        }

        public void ShowView()
        {
            // The exception is thrown before any state changes, so a failed call leaves the screen
            // hidden.
            if(cityController == null)
            {
                throw new Exception("CityModel must not be null when showing the CityUIView");
            }

            isViewVisible = true;
            CityUIView.CloseCityUIViewButton.interactable = true;
            // The returned slot views are the ones whose events are hooked below and unhooked in
            // HideView.
            activeCardSlotViews = CityUIView.ShowView(cityController.cityModel);

            for (int i = 0; i < activeCardSlotViews.Count; i++)
            {
                activeCardSlotViews[i].GuildianCardSlotClicked += onGuildianCardSlotClicked;
                activeCardSlotViews[i].GuildianCardEjected += onGuildianCardEjected;
                activeCardSlotViews[i].UpgradeGuildhallClicked += onUpgradeGuildhallClicked;
            }

            for(int i = 0; i < cityController.cityModel.GuildhallModels.Length; i++)
            {
                // Each guildhall is registered with the costs controller before the capacity and
                // spawn time costs are computed below.
                this.guildhallCostsController.AddGuildhall(cityController.cityModel.GuildhallModels[i]);

                GuildianItemModel guildianItemModel = cityController.cityModel.GuildhallModels[i].GuildianItemModel;

                if (guildianItemModel != null)
                {
                    // Guildhalls without a guildian are skipped, and repeats of the same guildian
                    // are filtered inside monitorGuildianUpdates.
                    monitorGuildianUpdates(guildianItemModel);
                }
            }

            // These run after every guildhall is added, so the costs cover the whole city. Any
            // cost events they raise refresh the buttons through onAllCostsUpdated.
            this.guildhallCostsController.UpdateCapacityCosts();
            this.guildhallCostsController.UpdateSpawnTimeCosts();

            playerModel.InventoryModel.GoldCurrencyAmountUpdated += onPlayerCurrencyUpdated;

            // Spawns card views only for slots whose shown guildian type differs from their
            // guildhall's guildian.
            new EquipGuildianCardsToSlotsCMD(cityController.cityModel, CityUIView.GuildhallCollectionView)
                .Execute();

            if (ViewShown != null)
            {
                ViewShown(this);
            }

            if (RequestFocus != null)
            {
                RequestFocus(this, true);
            }
        }

        /// <summary>
        /// Rebuilds the card view in every active slot whose guildhall holds this guildian, so a
        /// guildian equipped in two guildhalls gets two new card views.
        /// </summary>
        private void onGuildianUpdateForced(Inventory.ItemModel itemModel)
        {
            GuildianItemModel guildianItemModel = itemModel as GuildianItemModel;

            for (int i = 0; i < activeCardSlotViews.Count; i++)
            {
                if(activeCardSlotViews[i].GuildhallModel.GuildianItemModel == guildianItemModel)
                {
                    // A for loop shares one variable across iterations, so capturing i would give
                    // the callback the value after the loop ended. Copying it keeps the index of
                    // this slot.
                    int tempIndex = i;
                    new Inventory.Guildians.Commands.SpawnGuildianCardViewCMD(guildianItemModel, CityUIView.RENDER_LAYER, 0, null,
                    delegate (Inventory.BuffCards.ItemCardView itemCardView, Inventory.ItemModel cardItemModel)
                    {
                        this.activeCardSlotViews[tempIndex].SetCardView(itemCardView.gameObject, guildianItemModel.GuildianType);
                    }).Execute();
                }
            }
        }

        private void onPlayerCurrencyUpdated(double newCurrencyAmount)
        {
            updateAllUpgradeButtonStates();
        }

        /// <summary>
        /// Empty slots are skipped; an occupied slot's button is shown as maxed exactly when
        /// CheckIfFullyUpgraded holds. Needs cityController to be set.
        /// </summary>
        private void updateAllUpgradeButtonStates()
        {
            for (int i = 0; i < cityController.cityModel.GuildhallModels.Length; i++)
            {
                GuildhallModel guildhallModel = cityController.cityModel.GuildhallModels[i];
                GuildhallCardSlotView guildhallCardSlotView = this.CityUIView.GuildhallCollectionView.GetGuildhallCardSlotViewByModel(guildhallModel);

                if (!guildhallCardSlotView.IsOccupied)
                {
                    continue;
                }
                guildhallCardSlotView.SetUpgradeButtonMaxed(CheckIfFullyUpgraded(guildhallModel));
            }
        }

        private void onGuildianCardSlotClicked(GuildhallModel guildhallModel, GuildhallCardSlotView guildhallCardSlotView)
        {
            selectedGuildhallModel = guildhallModel;
            selectedCardSlotView = guildhallCardSlotView;

            // The picker is given the guildhall's restricted types and reports the choice to
            // onGuildianSelected.
            new ShowGuildianSelectionUICMD(selectedGuildhallModel.RestrictedGuildianTypes, onGuildianSelected)
                .Execute();
        }

        private void monitorGuildianUpdates(GuildianItemModel guildianItemModel)
        {
            if (!monitoredGuildianIDToModel.ContainsKey(guildianItemModel.ID))
            {
                this.monitoredGuildianIDToModel.Add(guildianItemModel.ID, guildianItemModel);
                guildianItemModel.UpdateForced += onGuildianUpdateForced;
            }
        }
        private void onGuildianSelected(GuildianItemModel guildianItemModel)
        {
            // Picking the guildian already there changes nothing. Picking a different one first
            // ejects the current one, which lowers its NumEquipped count.
            if (selectedGuildhallModel.GuildianItemModel != null)
            {
                if(selectedGuildhallModel.GuildianItemModel == guildianItemModel)
                {
                    return;
                }

                onGuildianCardEjected(selectedGuildhallModel, selectedCardSlotView);
            }

            monitorGuildianUpdates(guildianItemModel);

            // The exception is thrown before NumEquipped or the slot is changed.
            if (selectedGuildhallModel.IsGuildianTypeRestricted(guildianItemModel.GuildianType))
            {
                throw new Exception("Can't choose a restricted guildian.");
            }

            // NumEquipped counts how many guildhalls hold this guildian; onGuildianCardEjected
            // lowers it again.
            guildianItemModel.NumEquipped++;
            selectedGuildhallModel.GuildianItemModel = guildianItemModel;
            selectedCardSlotView.ShowOccupiedView();
            selectedCardSlotView.PlayBuildingParticles();
            SoundController.PlaySoundClip("Build");

            // Re-running the equip command spawns card views only for slots whose shown type no
            // longer matches, such as this one.
            new EquipGuildianCardsToSlotsCMD(cityController.cityModel, CityUIView.GuildhallCollectionView).Execute();

            updateAllUpgradeButtonStates();
        }

        private void onGuildianCardEjected(GuildhallModel guildhallModel, GuildhallCardSlotView guildhallCardSlotView)
        {
            // Expects the guildhall to hold a guildian. The count is lowered before the reference
            // is cleared.
            guildhallModel.GuildianItemModel.NumEquipped--;
            guildhallModel.GuildianItemModel = null;
            guildhallCardSlotView.ShowEmptyView();
        }

        private void onUpgradeGuildhallClicked(GuildhallModel guildhallModel)
        {
            // The collection and close button stay hidden while the upgrade panel is open;
            // onDoneUpgradeClicked restores them.
            this.CityUIView.GuildhallCollectionView.gameObject.SetActive(false);
            this.CityUIView.CloseCityUIViewButton.gameObject.SetActive(false);

            guildhallUIUpgradeController.ShowView(guildhallModel);
        }

        private void onDoneUpgradeClicked()
        {
            this.CityUIView.GuildhallCollectionView.gameObject.SetActive(true);
            this.CityUIView.CloseCityUIViewButton.gameObject.SetActive(true);

            guildhallUIUpgradeController.HideView();
            // Refreshed after the panel closes because an upgrade may have changed capacity, spawn
            // turns or gilding.
            updateAllUpgradeButtonStates();
        }

        private void onGildingStateChanged(GuildhallModel unlockedGuildhallModel)
        {
            // A null model skips the shine but is still passed to the save command.
            if (unlockedGuildhallModel != null)
            {
                // IndexOf returns -1 for a model outside this city, which skips the shine.
                // Otherwise the array position is used as the index of the guildhall controller.
                int guildhallIndex = Array.IndexOf(cityController.cityModel.GuildhallModels, unlockedGuildhallModel);
                if (guildhallIndex >= 0)
                {
                    cityController.GetGuildhallController(guildhallIndex).GuildhallZoneView.SetShine(true);
                }

            }


            new SaveZoneGildingDataCMD(cityController.cityModel.ParentZoneID, unlockedGuildhallModel)
                .Execute();
        }
    }
}
