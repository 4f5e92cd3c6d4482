/*
 * Runs the chest inventory scene. It builds one ChestInventoryView for each chest type the player
 * owns, keeps those views in step as chests are added, opened or melted, and toggles the close,
 * melt and click-anywhere-exit buttons to match what is left. Views are made through
 * SpawnChestViewCMD, opening goes through OpenChestCMD, and melting goes through
 * MeltChestsController and MeltChestsStackCMD; each reports back through a callback on this class.
 * The constructor only wires listeners: ShowPlayerOwnedChestsByRarityType fills the scene, and
 * onSceneClosed hands the teardown to CloseChestInventorySceneCMD.
 */
using System.Collections.Generic;
using UnityEngine;
using DIFramework;
using UI.Hud;
using Inventory;
using Inventory.Chests;
using Inventory.Chests.Commands;
using System;
using Tutorial;
using UnityEngine.EventSystems;
using Player;
using Inventory.Cards.Guildians;
using ChestInventory.Melting;
using Sounds;
using Inventory.BuffCards;
using ChestInventory.Commands;
using CardCollection;

namespace ChestInventory
{
    public class ChestInventorySceneController
    {
        /// <summary>
        /// Every spawned chest model is moved to this layer in onChestViewSpawned.
        /// </summary>
        public const string CAMERA_RENDER_LAYER = "ChestInventory";

        private ChestInventorySceneView chestInventorySceneView;
        private InventoryModel playerInventoryModel;
        private TutorialProgressData tutorialProgressData;

        private MeltChestsController meltChestsController;
        private PlayerEarnedNewGuildianController playerEarnedNewGuildianController;

        /// <summary>
        /// One view per chest item ID. Whether an ID is present here decides if an added chest gets
        /// a new view or only a count update. The dictionary is also passed to MeltChestsStackCMD.
        /// </summary>
        private Dictionary<string, ChestInventoryView> chestIDToInventoryView = new Dictionary<string, ChestInventoryView>();

        /// <summary>
        /// Cameras passed in by whoever opened the scene; this class only stores them.
        /// </summary>
        public List<Camera> DisabledCameras;

        /// <summary>
        /// Set when any chest is opened; nothing in this class resets it.
        /// </summary>
        public bool ChestsOpened;

        public ChestInventorySceneController(ChestInventorySceneView chestInventorySceneView, List<Camera> disabledCameras)
        {
            this.chestInventorySceneView = chestInventorySceneView;
            DisabledCameras = disabledCameras;

            playerInventoryModel = AppContext.Instance.DependencyContainer.GetRegisteredInstance<PlayerModel>().InventoryModel;
            tutorialProgressData = AppContext.Instance.DependencyContainer.GetRegisteredInstance<PlayerModel>().TutorialProgressData;
            playerEarnedNewGuildianController = AppContext.Container.GetRegisteredInstance<PlayerEarnedNewGuildianController>();

            meltChestsController = new MeltChestsController(chestInventorySceneView.MeltChestsUIView);
            meltChestsController.ChestStackMelted += onChestStackMelted;

            chestInventorySceneView.MeltChestsButton.onClick.AddListener(onMeltChestsClicked);
            chestInventorySceneView.CloseSceneButton.onClick.AddListener(onSceneClosed);
            chestInventorySceneView.ClickAnywhereExitButton.onClick.AddListener(onSceneClosed);

            // Subscribed here and removed only in onSceneClosed.
            playerInventoryModel.ItemAdded += onInventoryItemAdded;

            checkTutorialConditions();
        }

        //////// MELTING STUFF
        private void onChestStackMelted(ChestItemModel chestItemModel)
        {
            new MeltChestsStackCMD(chestItemModel, chestIDToInventoryView, chestInventorySceneView, onChestStackMeltCompleted).Execute();
        }

        private void onChestStackMeltCompleted(ChestItemModel chestItemModel)
        {
            // After a melt, the melt button shows whether another stack can be melted, and the
            // melt UI reopens on its own when one can.
            bool hasMeltableChests = meltChestsController.HasMeltableChests();
            chestInventorySceneView.MeltChestsButton.gameObject.SetActive(hasMeltableChests);

            if (hasMeltableChests)
            {
                // auto show the MeltChestsView if we have another Melt-able Chest
                meltChestsController.ShowView();
            }

            // auto show that we can click anywhere to exit if no new chests
            List<ItemModel> chestItemModels = playerInventoryModel.GetAllItemsOfTypeSortByRarity<ChestItemModel>();
            if (chestItemModels.Count == 0)
            {
                chestInventorySceneView.ClickAnywhereExitButton.gameObject.SetActive(true);
            }
        }

        private void onMeltChestsClicked()
        {
            // show the UI to select a chest to melt
            meltChestsController.ShowView();
        }

        //////// ON INITIALIZATION

        private void checkTutorialConditions()
        {
            // A non-null result from GetAllItemsOfType is taken to mean the player owns chests.
            bool isTipping = playerInventoryModel.GetAllItemsOfType<ChestItemModel>() != null;

            bool chestsTutorialIsComplete = tutorialProgressData.IsStepComplete(TutorialStep.OPEN_CHEST_7);

            // hide the close button while the chests tutorial is running and there are chests to open
            if (!chestsTutorialIsComplete)
            {
                if (isTipping)
                {
                    chestInventorySceneView.CloseSceneButton.gameObject.SetActive(false);
                }
            }

            // the nav buttons are only shown once the chests tutorial is complete
            chestInventorySceneView.NavButtonsContainer.gameObject.SetActive(chestsTutorialIsComplete);
        }

        //////// ON INVENTORY UPDATE

        private void onInventoryItemAdded(ItemModel itemModel)
        {
            // Only chest items matter here; items of any other type are ignored.
            ChestItemModel chestItemModel = itemModel as ChestItemModel;

            if (chestItemModel == null)
            {
                return;
            }

            // A new chest means there is something to open again, so the exit-anywhere button is
            // hidden.
            chestInventorySceneView.ClickAnywhereExitButton.gameObject.SetActive(false);

            chestInventorySceneView.MeltChestsButton.gameObject.SetActive(meltChestsController.HasMeltableChests());

            if (!chestIDToInventoryView.ContainsKey(chestItemModel.ID))
            {
                new SpawnChestViewCMD(chestItemModel, false, onChestViewSpawned, null).Execute();
            }
            else // we already have this chest in the inventory
            {
                ChestInventoryView chestInventoryView = chestIDToInventoryView[chestItemModel.ID];
                chestInventoryView.SetCountText(chestItemModel.StackedCount);

                // A view that is not active is made interactable and gets its click handler back,
                // undoing what onChestOpened does to an emptied stack.
                if (!chestInventoryView.IsActive)
                {
                    chestInventoryView.SetInteractable(true);
                    chestInventoryView.ChestInventoryViewClicked += onChestInventoryViewClicked;
                }
            }
        }

        private void onSceneClosed()
        {
            // Detaching from the inventory first means a chest added during teardown spawns no
            // view.
            playerInventoryModel.ItemAdded -= onInventoryItemAdded;

            // Disabling the close button and removing its listeners keeps it from starting the
            // close a second time.
            chestInventorySceneView.CloseSceneButton.interactable = false;

            chestIDToInventoryView.Clear();
            chestInventorySceneView.CloseSceneButton.onClick.RemoveAllListeners();

            new CloseChestInventorySceneCMD().Execute();
        }

        private void setInitialCameraTransform(int numUniqueChests)
        {
            // The start pose depends on how many rows the chests fill; see
            // GetCameraJumpStartTrans.
            Transform cameraJumpStartTransform = chestInventorySceneView.GetCameraJumpStartTrans(numUniqueChests);

            chestInventorySceneView.ChestInventoryCamera.transform.position = cameraJumpStartTransform.position;
            chestInventorySceneView.ChestInventoryCamera.transform.forward = cameraJumpStartTransform.forward;
        }

        public void ShowPlayerOwnedChestsByRarityType()
        {
            // The gem text is refreshed from the inventory before the chests are laid out.
            OnGemsUpdated(playerInventoryModel.GemsCurrencyAmount);

            // Counts only the views created in this call; chest IDs that already have a view are
            // not counted. For example, three owned chest types with no views yet give 3, which
            // picks the single-row camera start.
            int uniqueChests = 0;

            // Spawn commands are issued in rarity order.
            List<ItemModel> playerOwnedChests = playerInventoryModel.GetAllItemsOfTypeSortByRarity<ChestItemModel>();
            if (playerOwnedChests != null && playerOwnedChests.Count > 0)
            {
                for (int i = 0; i < playerOwnedChests.Count; i++)
                {
                    if (!chestIDToInventoryView.ContainsKey(playerOwnedChests[i].ID))
                    {
                        uniqueChests++;
                        new SpawnChestViewCMD((ChestItemModel)playerOwnedChests[i], false, onChestViewSpawned, null).Execute();
                    }
                }
            }
            else // no chests in here!
            {
                chestInventorySceneView.ClickAnywhereExitButton.gameObject.SetActive(true);
            }

            chestInventorySceneView.MeltChestsButton.gameObject.SetActive(meltChestsController.HasMeltableChests());
            setInitialCameraTransform(uniqueChests);
        }

        private void onChestViewSpawned(ChestView chestView, ChestItemModel chestItemModel)
        {
            Utils.LayerUtils.SetLayerRecursively(chestView.gameObject, LayerMask.NameToLayer(CAMERA_RENDER_LAYER));

            ChestInventoryView chestInventoryView = chestInventorySceneView.AddChestInventoryView(chestView, chestItemModel);
            chestInventoryView.DropCompleted += onDropCompleted;
            chestInventoryView.ChestInventoryViewClicked += onChestInventoryViewClicked;

            // The chest model starts hidden right after the grid view is created around it.
            chestView.gameObject.SetActive(false);

            // Dictionary.Add throws on a duplicate key, so each chest ID must reach this callback
            // only once.
            chestIDToInventoryView.Add(chestItemModel.ID, chestInventoryView);
        }

        private void onDropCompleted(ChestInventoryView obj)
        {
            SoundController.PlaySoundClip("Chest Drop");
        }

        private void onChestInventoryViewClicked(ChestInventoryView chestInventoryView, int numToOpen)
        {
            // The count text is lowered before the open runs; for example, a stack of 4 opened 3
            // at a time shows 1.
            ItemModel itemModel = playerInventoryModel.GetItemByID(chestInventoryView.ID);

            chestInventoryView.SetCountText(itemModel.StackedCount - numToOpen);

            // The chest buttons and the close button stay off until onChestOpened, so only one
            // open runs at a time.
            chestInventorySceneView.SetAllButtonsInteractable(false);

            ChestsOpened = true;
            chestInventorySceneView.CloseSceneButton.gameObject.SetActive(false);

            new OpenChestCMD(itemModel as ChestItemModel, chestInventoryView, chestInventorySceneView, numToOpen, onChestOpened).Execute();
        }

        private void onChestOpened(ChestItemModel openedChestItemModel, ChestInventoryView openedChestInventoryView)
        {
            chestInventorySceneView.SetAllButtonsInteractable(true);
            chestInventorySceneView.CloseSceneButton.gameObject.SetActive(true);

            playerEarnedNewGuildianController.ShowNewGuildians();

            // An emptied stack's view stays on screen but stops taking clicks; otherwise the view
            // plays its drop animation for the next chest.
            if (openedChestItemModel.StackedCount == 0)
            {
                openedChestInventoryView.SetInteractable(false);
                openedChestInventoryView.ChestInventoryViewClicked -= onChestInventoryViewClicked;
            }
            else
            {
                openedChestInventoryView.PlayDropAnimation();
            }

            List<ItemModel> playerOwnedChests = playerInventoryModel.GetAllItemsOfType<ChestItemModel>();

            // Here null and an empty list both mean no chests remain, which brings up the
            // exit-anywhere button.
            if (playerOwnedChests == null || playerOwnedChests.Count == 0)
            {
                chestInventorySceneView.ClickAnywhereExitButton.gameObject.SetActive(true);
            }

            chestInventorySceneView.MeltChestsButton.gameObject.SetActive(meltChestsController.HasMeltableChests());
            chestInventorySceneView.CloseSceneButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Public, so the gem total can also be pushed in from outside; startup calls it too.
        /// </summary>
        public void OnGemsUpdated(int gemsAmount)
        {
            chestInventorySceneView.GemCountText.text = gemsAmount.ToString();
        }
    }
}
