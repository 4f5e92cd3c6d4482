/*
 * Drives the chest melting view. ShowView collects the owned chests, skips IDs on the non-meltable
 * list, and requests one chest mesh per rarity. When every spawn has been reported, it builds one
 * list entry per meltable stack, labelled with the stack's gem total. Clicking an entry opens a
 * confirmation dialog; confirming destroys the entry, hides the view and raises ChestStackMelted
 * with the chest model. This class itself does not change the inventory.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using Inventory;
using Inventory.Chests;
using Inventory.Chests.Commands;
using Player;
using Rarity;
using UnityEngine;
using UnityEngine.UI;

namespace ChestInventory.Melting
{
    public class MeltChestsController
    {
        /// <summary>
        /// Prefixed to the chest name in the confirmation dialog.
        /// </summary>
        private const string MELT_CONFIRM_CHESTS_NAME_PREFIX = "Melt all ";

        public event Action<ChestItemModel> ChestStackMelted;

        /// <summary>
        /// These IDs are left out of the list and out of HasMeltableChests; every other chest ID
        /// needs an entry in MeltChestsConstants.CHEST_ID_TO_GEMS.
        /// </summary>
        private static readonly List<string> NON_MELTABLE_CHEST_IDS = new List<string>
            { "chest_guildian", "chest_store_1", "chest_1_bonus", "chest_apology", "chest_apology_2", "chest_apology_3",
                "chest_equip", "chest_event", "chest_cardupgrade", "chest_refactor" };

        /// <summary>
        /// ShowView adds each rarity with a null value as a placeholder so only one mesh is spawned
        /// per rarity; onChestMeshSpawned fills in the real view.
        /// </summary>
        private Dictionary<RarityType, ChestView> chestRarityToMeshView = new Dictionary<RarityType, ChestView>();
        private MeltChestsUIView meltChestsUIView;
        private List<ItemModel> playerOwnedChests;
        private int numChestsToSpawn;
        private int numChestsSpawned;
        private ChestStackListElemView selectedListElemView;
        private InventoryModel playerInventoryModel;

        public MeltChestsController(MeltChestsUIView meltChestsUIView)
        {
            this.meltChestsUIView = meltChestsUIView;
            meltChestsUIView.ConfirmMeltButton.onClick.AddListener(onConfirmMeltClicked);
            meltChestsUIView.CancelMeltButton.onClick.AddListener(closeMeltConfirmationDialog);
            meltChestsUIView.CloseMeltingViewButton.onClick.AddListener(HideView);

            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
        }

        public void HideView()
        {
            meltChestsUIView.gameObject.SetActive(false);

            chestRarityToMeshView.Clear();
            numChestsSpawned = 0;
            numChestsToSpawn = 0;
            playerOwnedChests = null;
        }

        public void ShowView()
        {
            // This local list shadows the field and is stored in the field, where
            // onAllChestMeshesLoaded reads it.
            List<ItemModel> playerOwnedChests = playerInventoryModel.GetAllItemsOfTypeSortByRarity<ChestItemModel>();

            chestRarityToMeshView.Clear();
            numChestsSpawned = 0;
            numChestsToSpawn = 0;
            this.playerOwnedChests = playerOwnedChests;

            List<ChestItemModel> chestItemModelsToSpawn = new List<ChestItemModel>();
            for (int i = 0; i < playerOwnedChests.Count; i++)
            {
                ChestItemModel chestItemModel = playerOwnedChests[i] as ChestItemModel;
                if (!IsChestMeltable(chestItemModel.ID))
                {
                    continue;
                }
                if (!chestRarityToMeshView.ContainsKey(chestItemModel.RarityType))
                {
                    chestItemModelsToSpawn.Add(chestItemModel);
                    chestRarityToMeshView.Add(chestItemModel.RarityType, null);
                }
            }

            // With no meltable chests, the count is 0, nothing is spawned, onAllChestMeshesLoaded
            // never runs, and the view opens with an empty list.
            numChestsToSpawn = chestItemModelsToSpawn.Count;
            for (int i = 0; i < chestItemModelsToSpawn.Count; i++)
            {
                new SpawnChestViewCMD(chestItemModelsToSpawn[i], false, onChestMeshSpawned, "ChestInventory")
                    .Execute();
            }

            this.meltChestsUIView.gameObject.SetActive(true);
        }

        void onChestMeshSpawned(ChestView chestView, ChestItemModel chestItemModel)
        {
            numChestsSpawned++;
            chestRarityToMeshView[chestItemModel.RarityType] = chestView;
            // Kept hidden until the list entries are built.
            chestView.gameObject.SetActive(false);

            if (numChestsSpawned == numChestsToSpawn)
            {
                onAllChestMeshesLoaded();
            }
        }

        void onAllChestMeshesLoaded()
        {
            for (int i = 0; i < playerOwnedChests.Count; i++)
            {
                ChestItemModel chestItemModel = playerOwnedChests[i] as ChestItemModel;
                if (!IsChestMeltable(chestItemModel.ID))
                {
                    continue;
                }

                ChestView chestView = chestRarityToMeshView[chestItemModel.RarityType];
                chestView.gameObject.SetActive(true);
                // The first stack of a rarity takes the spawned mesh itself, which AddView then
                // reparents. Later stacks of the same rarity find a parent already set and get a
                // copy; for example, two rare stacks use the original and one clone.
                if (chestView.transform.parent != null)
                {
                    chestView = UnityEngine.Object.Instantiate(chestView);
                }
                ChestStackListElemView chestStackListElemView =
                    meltChestsUIView.AddView(chestView.gameObject, chestItemModel,
                        chestItemModel.StackedCount * MeltChestsConstants.CHEST_ID_TO_GEMS[chestItemModel.ID]);
                chestStackListElemView.Clicked += onChestListEntryClicked;
            }
        }

        void onChestListEntryClicked(ChestStackListElemView selectedListElemView)
        {
            this.selectedListElemView = selectedListElemView;

            meltChestsUIView.ConfirmDialogGameObject.SetActive(true);
            meltChestsUIView.ConfirmationChestsNameText.text = MELT_CONFIRM_CHESTS_NAME_PREFIX + selectedListElemView.ChestItemModel.Name;
            // The close button is hidden while the dialog is open and shown again when the dialog
            // closes.
            meltChestsUIView.CloseMeltingViewButton.gameObject.SetActive(false);
        }

        void closeMeltConfirmationDialog()
        {
            meltChestsUIView.ConfirmDialogGameObject.SetActive(false);
            selectedListElemView = null;
            meltChestsUIView.CloseMeltingViewButton.gameObject.SetActive(true);
        }

        void onConfirmMeltClicked()
        {
            // Saved before closeMeltConfirmationDialog sets selectedListElemView to null.
            ChestStackListElemView elemViewToMelt = selectedListElemView;
            closeMeltConfirmationDialog();

            ChestItemModel chestItemModel = elemViewToMelt.ChestItemModel;

            meltChestsUIView.CloseMeltingViewButton.gameObject.SetActive(true);
            elemViewToMelt.Clicked -= onChestListEntryClicked;
            UnityEngine.Object.Destroy(elemViewToMelt.gameObject);

            // Deactivating the view triggers MeltChestsUIView.OnDisable, which destroys the
            // remaining list entries.
            HideView();

            // Subscribers receive the melted stack's model after the view has been hidden.
            ChestStackMelted(chestItemModel);
        }

        public bool HasMeltableChests()
        {
            List<ItemModel> playerOwnedChests = playerInventoryModel.GetAllItemsOfTypeSortByRarity<ChestItemModel>();
            // Returns true as soon as one owned chest has an ID outside the non-meltable list.
            if (playerOwnedChests == null) { return false; }

            for (int i = 0; i < playerOwnedChests.Count; i++)
            {
                if (IsChestMeltable(playerOwnedChests[i].ID))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsChestMeltable(string chestID)
        {
            // A linear search of the exclusion list; any ID not on it counts as meltable.
            return !NON_MELTABLE_CHEST_IDS.Contains(chestID);
        }
    }
}
