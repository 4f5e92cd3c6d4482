using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Platforms.Logger;
using UnityEngine.SocialPlatforms;

namespace Platforms
{
    /// <summary>
    /// Thin layer over PlayGamesPlatform.Instance. Init must run before any other call.
    /// </summary>
    public class GooglePlayWrapper
    {
        public struct SavedGameResult
        {
            public SavedGameRequestStatus Status;
            public ISavedGameMetadata Metadata;
            public byte[] Bytes;

            public SavedGameResult(SavedGameRequestStatus status, ISavedGameMetadata metadata)
            {
                this.Status = status;
                this.Metadata = metadata;
                // Empty rather than null, so callers can always read Bytes.Length.
                this.Bytes = new byte[0];
            }

            public SavedGameResult(SavedGameRequestStatus status, ISavedGameMetadata metadata, byte[] bytes)
            {
                this.Status = status;
                this.Metadata = metadata;
                this.Bytes = bytes;
            }
        }

        private Platforms.Logger.Logger logger;

        public void Init()
        {
            logger = Platforms.Logger.Logger.GetLogger(this);

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .AddOauthScope("Profile")
                .Build();

            PlayGamesPlatform.InitializeInstance(config);
            // Plugin logging is on only when our logger is at Debug or Trace.
            PlayGamesPlatform.DebugLogEnabled = logger.CurrentLevel == LogLevel.Debug || logger.CurrentLevel == LogLevel.Trace;
            // Must come after InitializeInstance so the configuration above is the one in use.
            PlayGamesPlatform.Activate();
        }

        public void Authenticate(Action onSuccess, Action<string> onError)
        {
            // Interactive by default, so the sign-in UI may appear.
            Authenticate(false, onSuccess, onError);
        }

        public void Authenticate(bool silent, Action onSuccess, Action<string> onError)
        {
            PlayGamesPlatform.Instance.Authenticate((success, error) =>
            {
                if (success)
                {
                    if (onSuccess != null) onSuccess();
                }
                else
                {
                    if (onError != null) onError(error);
                }
            }, silent);
        }

        public bool IsAuthenticated()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }

        public void SignOut()
        {
            PlayGamesPlatform.Instance.SignOut();
        }

        public void GetServerAuthCode(Action<string> onSuccess, Action<CommonStatusCodes> onError)
        {
            PlayGamesPlatform.Instance.GetServerAuthCode((status, code) =>
            {
                logger.Trace("CommonStatusCode=[{0}], code=[{1}]", status, code);

                // A cached auth code counts as success too.
                if (status == CommonStatusCodes.Success || status == CommonStatusCodes.SuccessCached)
                {
                    if (onSuccess != null) onSuccess(code);
                }
                else
                {
                    if (onError != null) onError(status);
                }
            });
        }

        /// <summary>
        /// Prepares the SavedGameMetadata to be opened with the onComplete Action providing a SavedGameRequestStatus and SaveGameMetadata
        /// for saving later
        /// 
        /// WARNING: onComplete could be called multiple times, if ConflictResolutionStategy is more than zero. Use with caution as you cannot know if a call is the last
        /// conflict resolution call. Unless, of course, there was no need for conflict resolution and all fields Status, Metadata, and Bytes are set to appropriate values.
        /// 
        /// Proper soluiton: create your own onComplete wrapper to handle SavedGameResults and use the retry logic that seems appropriate.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dataSource"></param>
        /// <param name="conflictResolutionStrategy"></param>
        /// <param name="onComplete"></param>
        public void OpenFile(string fileName, DataSource dataSource, ConflictResolutionStrategy conflictResolutionStrategy, Action<SavedGameResult> onComplete)
        {
            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(fileName, dataSource, conflictResolutionStrategy, (status, metadata) =>
            {
                logger.Debug("OpenFile status=[{0}]", status);

                // Bytes is empty here. Pass the returned metadata to ReadBinaryData to get the
                // contents.
                onComplete(new SavedGameResult(status, metadata));
            });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameResult> onComplete)
        {
            PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(metadata, (status, bytes) =>
            {
                logger.Debug("ReadBinaryData status=[{0}], bytes.Length=[{1}]", status, bytes.Length);

                onComplete(new SavedGameResult(status, metadata, bytes));
            });
        }

        public void CommitUpdate(ISavedGameMetadata originalMetadata, TimeSpan totalPlayTime, string description, byte[] data, Action<SavedGameResult> onComplete)
        {
            // Only played time and description change in the metadata. data replaces the file
            // contents.
            SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder()
                .WithUpdatedPlayedTime(totalPlayTime)
                .WithUpdatedDescription(description)
                .Build();

            PlayGamesPlatform.Instance.SavedGame.CommitUpdate(originalMetadata, update, data, (status, metadata) => 
            { 
                logger.Debug("CommitUpdate status=[{0}]", status);

                onComplete(new SavedGameResult(status, metadata)); 
            });
        }

        public void DeleteSaveGame(ISavedGameMetadata metadata)
        {
            // Takes no callback, so the result of the delete is never reported.
            PlayGamesPlatform.Instance.SavedGame.Delete(metadata);
        }

        /// <summary>
        /// Reports achievement progress to Google Play.
        /// </summary>
        /// <param name="achievementId"></param>
        /// <param name="progress"></param>
        /// <param name="onResult"></param>
        public void ReportProgress(string achievementId, double progress, Action<bool> onResult)
        {
            // progress is a percentage, and onResult receives the plugin's success flag.
            PlayGamesPlatform.Instance.ReportProgress(achievementId, progress, onResult);
        }

        /// <summary>
        /// Loads the achievements as Google Play holds them, with the progress reported so far.
        /// </summary>
        public void LoadAchievements(Action<IAchievement[]> onResult)
        {
            PlayGamesPlatform.Instance.LoadAchievements(onResult);
        }
    }
}
