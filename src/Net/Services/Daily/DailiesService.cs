/*
 * Fetches daily reward calendars from title data, reads the player's calendar progress from
 * read-only user data, and claims a reward through a cloud script. Each is an asynchronous PlayFab
 * call whose outcome is reported only through this class's events. Each public method sends one
 * request, and its private success and failure callbacks turn the result into a model or a raw
 * item array and raise the matching received or failed event. The constructor stores the cloud
 * script revision and catalog version that the claim request uses.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using Client = PlayFab.PlayFabClientAPI;
using Dailies;
using Net.Services.Inventory;
using Net.Connection;

namespace Net.Services.Daily
{
    public class DailiesService
    {
        private const string DAILIY_REWARDS_CALENDARS_KEY = "DailyRewardCalendars";
        private const string PLAYER_CALENDAR_PROGRESS_KEY = "daily";

        public event Action<DailyRewardCalendarModel[]> DailyRewardCalendarsReceived;
        public event Action DailyRewardCalendarsFailed;
        public event Action<DailiesProgressModel> DailiesProgressReceived;
        public event Action DailiesProgressFailed;

        public event Action<RawGrantedItem[]> DailyRewardClaimed;
        public event Action DailyRewardClaimFailed;

        private PlayFabConnection connection;
        private CloudScriptRevisionOption cloudScriptRevision;
        private string catalogVersion;

        public DailiesService(PlayFabConnection connection, CloudScriptRevisionOption cloudScriptRevision, string catalogVersion)
        {
            this.connection = connection;
            this.cloudScriptRevision = cloudScriptRevision;
            this.catalogVersion = catalogVersion;
        }

        public void GetDailyRewardCalendars()
        {
            var request = new GetTitleDataRequest()
            {
                Keys = new List<string>()
                {
                    DAILIY_REWARDS_CALENDARS_KEY
                }
            };


            Client.GetTitleData(request, onGetCalendarsSucceeded, onGetCalendarsFailed);
        }

        private void onGetCalendarsFailed(PlayFabError error)
        {
            if (DailyRewardCalendarsFailed != null)
            {
                DailyRewardCalendarsFailed();
            }
        }

        private void onGetCalendarsSucceeded(GetTitleDataResult result)
        {
            // Both a missing calendar key and having no subscriber to the received event fall
            // through to the failure path, which raises the failure event with a null error.
            if (DailyRewardCalendarsReceived != null && result.Data.ContainsKey(DAILIY_REWARDS_CALENDARS_KEY))
            {
                // Title data values are plain strings, so the raw calendar text is passed straight
                // to the model parser.
                var calendars = DailyRewardCalendarModel.FromRaw(result.Data[DAILIY_REWARDS_CALENDARS_KEY]);

                DailyRewardCalendarsReceived(calendars);
            }
            else
            {
                this.onGetCalendarsFailed(null);
            }
        }

        public void GetDailiesProgress()
        {
            var request = new GetUserDataRequest()
            {
                Keys = new List<string>()
                {
                    PLAYER_CALENDAR_PROGRESS_KEY
                }
            };

            // Read-only user data is used, so the client can read this progress but cannot change
            // it with the ordinary user-data update call.
            Client.GetUserReadOnlyData(request, onDailiesProgressReceived, onGetDailiesProgressFailed);
        }

        private void onGetDailiesProgressFailed(PlayFabError error)
        {
            if (DailiesProgressFailed != null)
            {
                DailiesProgressFailed();
            }
        }

        private void onDailiesProgressReceived(GetUserDataResult obj)
        {
            if (DailiesProgressReceived != null)
            {
                // A player with no stored progress gets an empty default model instead of a
                // failure, so a first-time player still produces a received event.
                if (obj.Data.ContainsKey(PLAYER_CALENDAR_PROGRESS_KEY))
                {
                    DailiesProgressReceived(DailiesProgressModel.FromRaw(obj.Data[PLAYER_CALENDAR_PROGRESS_KEY].Value));
                }
                else
                {
                    DailiesProgressReceived(new DailiesProgressModel());
                }
            }
        }

        public void ClaimDailyReward()
        {
            // The stored catalog version and cloud script revision go with every claim, and a
            // PlayStream event is requested for it.
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = "grantDailyReward",
                FunctionParameter = new {
                    catalogVersion = catalogVersion,
                },
                GeneratePlayStreamEvent = true,
                RevisionSelection = cloudScriptRevision,
            };

            Client.ExecuteCloudScript(request, onDailyRewardClaimed, onDailyRewardClaimFailed);
        }

        private void onDailyRewardClaimFailed(PlayFabError error)
        {
            if (DailyRewardClaimFailed != null)
            {
                DailyRewardClaimFailed();
            }
        }

        private void onDailyRewardClaimed(ExecuteCloudScriptResult result)
        {
            if (DailyRewardClaimed != null)
            {
                // Parsing only happens when someone listens; a null parse result is reported as a
                // claim failure rather than as an empty grant.
                var grantedItems = InventoryNetUtils.ParseGrantedItems(result);
                if (grantedItems == null)
                {
                    onDailyRewardClaimFailed(null);
                    return;
                }

                DailyRewardClaimed(grantedItems);
            }
        }
    }
}
