/*
 * Reads the downtime status entry from PlayFab title data and reports it to a callback, showing a
 * warning dialog first when there is a message.
 */
using PlayFab.ClientModels;
using PlayFab;
using System;
using System.Collections.Generic;
using UI.Commands;
using UnityEngine;


namespace Scripts.Server
{
     public class SystemDowntimeCheckCMD 
    {
        const string PLAYFAB_SERVER_GENERIC_ERROR = "A Error has occured";
        const string PLAYFAB_SERVER_STATE_KEY = "DowntimeStatus";
        Action<string> checkServerResult;

        public string currentTitleVersion;
        public bool IsUpToDate = true;

        public SystemDowntimeCheckCMD(Action<string> checkServerResult)
        {
            this.checkServerResult = checkServerResult;
        }

        public void Execute()
        {
            GetTitleDataRequest request = new GetTitleDataRequest();
            request.Keys = new List<string>();
            request.Keys.Add(PLAYFAB_SERVER_STATE_KEY);
            PlayFabClientAPI.GetTitleData(request, 
            delegate (GetTitleDataResult result) 
            {
                string serverData;
                // A missing key leaves serverData null, which HandleResults treats as no downtime
                // message.
                result.Data.TryGetValue(PLAYFAB_SERVER_STATE_KEY,out serverData);
                HandleResults(serverData);
            },
            delegate (PlayFabError error) {
                // Any request error is reported as the generic message, so the callback cannot
                // tell it apart from a stored status with the same text.
                HandleResults(PLAYFAB_SERVER_GENERIC_ERROR);
            },
             null);
        }

        void HandleResults(string message) 
        {
            // With no callback nothing happens, not even the warning.
            if (checkServerResult != null) {
                if (string.IsNullOrEmpty(message)) {
                    checkServerResult(message);
                }
                else 
                {
                    new ShowWarningUIViewCMD(message, true).Execute();
                    checkServerResult(message);
                }
            }
        }

    }

}
