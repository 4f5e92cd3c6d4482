/*
 * Reads and writes a single per-player string, the event island expiry, in client-writable PlayFab
 * user data. Results go to callbacks that the caller supplies, not to events.
 */
using System;
using System.Collections.Generic;
using Net.Connection;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Client = PlayFab.PlayFabClientAPI;

namespace Net.Services.EventIsland
{
    public class EventIslandService
    {
        const string PLAYER_EVENT_ISLAND_KEY = "EventIslandExpiry";
        
        PlayFabConnection connection;

        public EventIslandService(PlayFabConnection connection)
        {
            this.connection = connection;
        }

        public void GetEventIslandExpiry(Action<string> handler)
        {
            var request = new GetUserDataRequest()
            {
                Keys = new List<string>(new string[] { PLAYER_EVENT_ISLAND_KEY }),
            };

            Client.GetUserData(
                request,
                (GetUserDataResult result) =>
                {
                    UserDataRecord record;

                    // The handler gets the stored text as it is, or null when the key is absent;
                    // the error path below also passes null, so callers cannot tell a missing
                    // value from a failed request.
                    if (result.Data.TryGetValue(PLAYER_EVENT_ISLAND_KEY, out record))
                    {
                        handler(record.Value);
                    }
                    else
                    {
                        handler(null);
                    }
                },
                (PlayFabError error) =>
                {
                    Debug.LogError("Failed to get event expiry");
                    handler(null);
                }
            );
        }

        /// <summary>
        /// The optional handler runs after either success or failure, so it signals that the
        /// request finished, not that the value was saved; nothing is logged on failure here,
        /// unlike the read path.
        /// </summary>
        public void SetEventExpiry(string eventExpiry, Action handler = null)
        {
            var request = new UpdateUserDataRequest()
            {
                Data = new Dictionary<string, string>()
                {
                    { PLAYER_EVENT_ISLAND_KEY, eventExpiry }
                }
            };

            Client.UpdateUserData(request,
                (UpdateUserDataResult result) =>
                {
                    if (handler != null)
                    {
                        handler();
                    }
                },
                (PlayFabError error) =>
                {
                    if (handler != null)
                    {
                        handler();
                    }
                }
            );
        }
    }
}
