/*
 * Polls the title version from the PlayFab title service and compares it with the version passed
 * to the constructor. Startup sends the first request. A matching version schedules another check
 * after 300 seconds on the shared coroutine runner, while a mismatch shows an update warning and
 * schedules no further checks. Request errors are logged and retried after the same delay.
 * Listeners of TitleVersionChecked hear only about successful checks.
 */
using System;
using System.Collections;
using CoRoutine;
using DIFramework;
using Net.Services.Title;
using UI.Commands;
using UnityEngine;


namespace ClientVersion
{
   
     
     public class ClientVersionController 
    {
        const string UPDATE_GAME_TEXT = "A new version is available. \nPlease update.";
        const int SECONDS_TO_DELAY_BETWEEN_VERSION_CHECK = 300;
        CoRoutineRunner coRoutineRunner;
        PlayFabTitleService playFabTitleService;

        public event Action<bool> TitleVersionChecked;
        public string currentTitleVersion;
        /// <summary>
        /// Starts true, so code that reads it before the first result treats the client as current.
        /// </summary>
        public bool IsUpToDate = true;

        public ClientVersionController(string clientVersion)
        {
            currentTitleVersion = clientVersion;
            coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
            playFabTitleService = AppContext.Container.GetRegisteredInstance<PlayFabTitleService>();
            playFabTitleService.TitleVersionReceived += OnGetTitleVersionResult;
            playFabTitleService.TitleVersionError += OnGetTitleVersionError;
        }


        void OnGetTitleVersionError(string errorMessage)
        {
            // The timestamp uses the general date and time pattern of the current culture.
            string utcTime = DateTime.UtcNow.ToString("G");
            Debug.LogError("ClientVersionController unable to check client version.\n" + "UTC Time: " + utcTime + "\nError: " + errorMessage);
            coRoutineRunner.StartCoroutine(WaitForAdditionalAndCheckVersion());
        }

        public void Startup()
        {
            playFabTitleService.GetTitleVersion();
        }

        void OnGetTitleVersionResult(string serverVersion)
        {
            // This is an exact string comparison, so any difference, including formatting, counts
            // as out of date.
            IsUpToDate = serverVersion == currentTitleVersion;

            if (!IsUpToDate)
            {
                new ShowWarningUIViewCMD(UPDATE_GAME_TEXT + "\n\nCurrent version: " + currentTitleVersion + "\nNew version: " + serverVersion, true).Execute();
            }
            else
            {
                coRoutineRunner.StartCoroutine(WaitForAdditionalAndCheckVersion());
            }

            if (TitleVersionChecked != null)
            {
                TitleVersionChecked(IsUpToDate);
            }
        }

        IEnumerator WaitForAdditionalAndCheckVersion()
        {
            yield return new WaitForSeconds(SECONDS_TO_DELAY_BETWEEN_VERSION_CHECK);
            playFabTitleService.GetTitleVersion();
        }
    }

}
