/*
 * Stores save games in the player's PlayFab user data as Base64 text, under a main key and a
 * backup key. SaveGame and LoadSavedGame write and read the main key directly. SaveGameToBackup
 * first reads the stored backup and writes only when the new save has a higher player level. The
 * save being backed up waits in a field between the read callback and the write. A second backup
 * call made before the first read returns therefore replaces the data the first one will compare
 * and write. Main-key failures are only logged, not raised as events.
 */
using System;
using UnityEngine;
using PlayFab.ClientModels;

using Net.Connection;
using SaveGame;

namespace Net.Services.SaveGame
{
    public class SaveGameService
    {
        public event Action OnGameSaved;
        public event Action<SaveGameData> OnSavedGameLoaded;

        private const string SAVE_GAME_DATA_KEY = "SaveGameData";
        private const string BACKUP_SAVE_GAME_KEY = "SaveGameDataBackup";
        private PlayFabConnection connection;

        /// <summary>
        /// Holds the save passed to SaveGameToBackup for the asynchronous callbacks. It is cleared
        /// after a successful backup write or a failed backup read.
        /// </summary>
        private SaveGameData backupSaveGameData;

        public SaveGameService(PlayFabConnection connection)
        {
            this.connection = connection;
        }

        public void SaveGame(SaveGameData saveGameData)
        {
            // PlayFab user data values are strings, so the raw save bytes are Base64-encoded; for
            // example, a 3-byte save becomes 4 characters.
            string encodedData = Convert.ToBase64String(saveGameData.Bytes);

            UpdateUserDataRequest request = new UpdateUserDataRequest
            {
                Data = new System.Collections.Generic.Dictionary<string, string>
                  {
                       {SAVE_GAME_DATA_KEY, encodedData }
                  }
            };

            PlayFab.PlayFabClientAPI.UpdateUserData(request, onUserDataUpdated, onUserDataUpdateFailed);
        }

        private void onUserDataUpdated(UpdateUserDataResult updateUserDataResult)
        {
            if(OnGameSaved != null)
            {
                OnGameSaved();
            }
        }
        private void onUserDataUpdateFailed(PlayFab.PlayFabError playfabError)
        {
            // No event is raised here, so OnGameSaved subscribers see nothing when a save fails.
            Debug.LogError("Save game failed: " + playfabError.ErrorMessage);
        }


        public void LoadSavedGame()
        {
            PlayFab.PlayFabClientAPI.GetUserData(
                new GetUserDataRequest() { Keys = new System.Collections.Generic.List<string> { SAVE_GAME_DATA_KEY } },
                onUserDataRetreived, 
                onUserDataFailed);
        }


        private void onUserDataRetreived(GetUserDataResult result)
        {
            // Decoding happens only when someone subscribes; with no handler the fetched data is
            // discarded.
            if(OnSavedGameLoaded != null)
            {
                SaveGameData savedGameData = null;
                if (result.Data.ContainsKey(SAVE_GAME_DATA_KEY))
                {
                    string encodedData = result.Data[SAVE_GAME_DATA_KEY].Value;
                    byte[] saveGameFileAsBytes = Convert.FromBase64String(encodedData);
                    // FromBase64String throws FormatException on malformed text, so a corrupt
                    // stored value stops the callback before the event fires.
                    savedGameData = SaveGameData.FromBytes(saveGameFileAsBytes);
                }
                else
                {
                    Debug.LogWarning("Save Game Data does not exist.  Using Default.");
                    // A player with no stored save still gets a SaveGameData through
                    // OnSavedGameLoaded instead of nothing.
                    savedGameData = SaveGameData.GetDefaultSave();
                }

                OnSavedGameLoaded(savedGameData);
            }
        }
        private void onUserDataFailed(PlayFab.PlayFabError error)
        {
            Debug.LogError("Load saved game failed: " + error.ErrorMessage);
        }

        public void SaveGameToBackup(SaveGameData saveGameData)
        {
            // Kept before the asynchronous read because the read callback needs it both to compare
            // levels and to build the write.
            backupSaveGameData = saveGameData;
            GetUserDataRequest getRequest = new GetUserDataRequest { Keys = new System.Collections.Generic.List<string> { BACKUP_SAVE_GAME_KEY } };
            PlayFab.PlayFabClientAPI.GetUserData(getRequest, onUserBackupDataRetreived, onUserBackupDataFailed);
        }

        private void onUserBackupDataRetreived(GetUserDataResult result)
        {
            if (result.Data.ContainsKey(BACKUP_SAVE_GAME_KEY))
            {
                string encodedData = result.Data[BACKUP_SAVE_GAME_KEY].Value;
                byte[] saveGameFileAsBytes = Convert.FromBase64String(encodedData);
                SaveGameData savedGameData = SaveGameData.FromBytes(saveGameFileAsBytes);
                // Keeps the stored backup when its level is the same or higher. For example, a
                // stored level 7 stays against a new level 5 or 7, and is replaced by level 8.
                if (savedGameData.PlayerModelSaveData.Level >= backupSaveGameData.PlayerModelSaveData.Level)
                {
                    return;
                }
            }

            // Reached when no backup exists yet or the new save's level is strictly higher.
            string newEncodedData = Convert.ToBase64String(backupSaveGameData.Bytes);

            UpdateUserDataRequest request = new UpdateUserDataRequest
            {
                Data = new System.Collections.Generic.Dictionary<string, string>
                  {
                       {BACKUP_SAVE_GAME_KEY, newEncodedData }
                  }
            };

            PlayFab.PlayFabClientAPI.UpdateUserData(request, onUserDataBackupUpdated, onUserDataBackupUpdateFailed);
        }

        private void onUserBackupDataFailed(PlayFab.PlayFabError error)
        {
            // A failed read abandons this backup attempt without writing anything.
            backupSaveGameData = null;
        }

        private void onUserDataBackupUpdated(UpdateUserDataResult updateUserDataResult)
        {
            // Releases the pending save once it has been written.
            backupSaveGameData = null;
            Debug.Log("onUserDataBackupUpdated");
        }
        private void onUserDataBackupUpdateFailed(PlayFab.PlayFabError playfabError)
        {
        }
    }
}
