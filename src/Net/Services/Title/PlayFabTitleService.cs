/*
 * Asks PlayFab for one title data entry, TITLE_DATA_VERSION, and reports the outcome through
 * events rather than a return value, since GetTitleData answers asynchronously. Listeners should
 * subscribe to TitleVersionReceived and TitleVersionError before calling GetTitleVersion, because
 * with no subscriber the result is dropped.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Net.Services.Title
{
    public class PlayFabTitleService
    {
        public event Action<string> TitleVersionReceived;
        public event Action<string> TitleVersionError;

        private const string GAME_VERSION_TITLE_DATA_KEY = "TITLE_DATA_VERSION";

        public void GetTitleVersion()
        {
            GetTitleDataRequest getTitleDataRequest = new GetTitleDataRequest();
            getTitleDataRequest.Keys = new List<string>
            {
                GAME_VERSION_TITLE_DATA_KEY
            };

            PlayFabClientAPI.GetTitleData(getTitleDataRequest, onTitleDataRetreived, onTitleDataFailed);
        }

        private void onTitleDataRetreived(GetTitleDataResult getTitleDataResult)
        {
            if (TitleVersionReceived != null)
            {
                // Indexing Data throws KeyNotFoundException if the returned title data has no
                // entry under this key.
                TitleVersionReceived(getTitleDataResult.Data[GAME_VERSION_TITLE_DATA_KEY]);
            }
        }

        private void onTitleDataFailed(PlayFabError playFabError)
        {
            if (TitleVersionError != null)
            {
                TitleVersionError(playFabError.ErrorMessage);
            }
        }
    }
}
