/*
 * Holds the player's live state in one object (inventory, level, dailies, buffs, tutorial
 * progress, bundle timers), read and changed by the save-game and bundle commands.
 */
using System.Collections.Generic;
using Dailies;
using Inventory;
using SaveGame;
using Tutorial;

namespace Player
{
    public class PlayerModel
    {
        public InventoryModel InventoryModel;

        public PlayerLevelModel PlayerLevelModel = new PlayerLevelModel();
        public DailiesProgressModel DailiesProgressModel = new DailiesProgressModel();

        public SaveGameData LastSaveGameData;

        public ActiveItemBuffsCollection ActiveItemBuffsCollection = new ActiveItemBuffsCollection();

        public TutorialProgressData TutorialProgressData = new TutorialProgressData();

        public AdWatchDataModel AdWatchDataModel;
        public string playFabID;

        /// <summary>
        /// Maps a bundle ID to seconds remaining, where 0 means expired. It is not created here, so
        /// it stays null until assigned.
        /// </summary>
        public Dictionary<string, int> KeyToBundleTimeRemaining;
        public bool RequiresApology = false;

    }
}
