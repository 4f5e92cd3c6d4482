/*
 * Reconciles the client's one-time bundle timers with the server. Execute walks the given store
 * items and keeps only catalog entries that are one-time bundles. It turns each known timer into
 * an "itemID:value" token, and writes new timers and forced expiries into
 * PlayerModel.KeyToBundleTimeRemaining on the way. The tokens are comma-joined and sent through
 * PlayerService only when some timer was created or forced to expire. Otherwise the completion
 * callback runs at once, and either reply event from the service detaches both handlers before
 * running that same callback.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using Inventory;
using Inventory.Bundle;
using Net.Services.Player;
using Platforms;

namespace Player.Commands
{
    public class UpdateAllBundlesExpiriesCMD
    {
        private PlayerModel playerModel;
        private PlayerService playerService;
        private CatalogModel catalogModel;
        private Action onCompleteHandler;
        private List<PlatformStore.CatalogStoreItem> storeItems;
        /// <summary>
        /// Null by default, in which case no bundle is forced to expire.
        /// </summary>
        private string newlyExpiredItem;

        public UpdateAllBundlesExpiriesCMD(List<PlatformStore.CatalogStoreItem> storeItems, Action onCompleteHandler = null, string newlyExpiredItem = null)
        {
            this.storeItems = storeItems;
            this.onCompleteHandler = onCompleteHandler;
            this.newlyExpiredItem = newlyExpiredItem;

            // Dependencies are resolved from the shared container at construction, so the command
            // must be built after these instances are registered.
            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
            playerService = (PlayerService)AppContext.Container.GetRegisteredInstance<Net.Services.Player.PlayerService>();
            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
        }

        public void Execute()
        {
            // Unix epoch in UTC; subtracting it from UtcNow gives the current time as seconds
            // since the epoch, the unit used in every token.
            DateTime offsetDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Set only when a timer is created or forced to zero. Tokens for timers that are
            // already known and still running are sent along, but never trigger the request on
            // their own.
            bool requestRequired = false;

            List<string> itemKeyTimers = new List<string>();

            for (int i = 0; i < storeItems.Count; i++)
            {
                string itemID = storeItems[i].ItemId;

                //this is a one time bundle.
                BundleItemModel bundle = catalogModel.GetItemByID(itemID) as BundleItemModel;
                if (bundle != null && bundle.IsOneTimeBundle == true)
                {

                    if (playerModel.KeyToBundleTimeRemaining.ContainsKey(itemID) == true)
                    {
                        // The stored value is seconds remaining, not an end time, and 0 marks the
                        // bundle as expired.
                        int timeRemaining = playerModel.KeyToBundleTimeRemaining[itemID];
                        //if a bundle is considered expired by the client, reflect that to the server.
                        if (timeRemaining > 0)
                        {
                            if (bundle.ID == newlyExpiredItem)
                            {
                                requestRequired = true;
                                timeRemaining = 0;
                                playerModel.KeyToBundleTimeRemaining[itemID] = 0;
                            }
                            else
                            {
                                // Converts remaining seconds into an absolute end time. With
                                // 1,000,000 seconds since the epoch and 3600 remaining, the token
                                // becomes "id:1003600". Values of 0 or less skip this branch and
                                // are sent unchanged.
                                TimeSpan timeSpan = DateTime.UtcNow - offsetDateTime;
                                timeRemaining = (int)timeSpan.TotalSeconds + timeRemaining;
                            }
                        }
                        itemKeyTimers.Add(itemID + ":" + timeRemaining);
                    }
                    else if (bundle.TimeLimitForBundle > 0)
                    {
                        //we have a limit on this item, and the player hasnt viewed it. need to set it.
                        requestRequired = true;
                        // First sighting of a timed bundle: the server gets now plus the full
                        // limit as an end time, while the model stores the limit itself as time
                        // remaining.
                        int endTime = ((int)(DateTime.UtcNow - offsetDateTime).TotalSeconds) + bundle.TimeLimitForBundle;
                        itemKeyTimers.Add(itemID + ":" + endTime);
                        playerModel.KeyToBundleTimeRemaining.Add(bundle.ID, bundle.TimeLimitForBundle);
                    }
                    else if (bundle.ID == newlyExpiredItem)
                    {
                        //newly expired bundle. should be marked as time remaining completed.
                        requestRequired = true;
                        // Covers a bundle with no timer entry and no time limit that must still be
                        // recorded as expired, both locally and on the server.
                        playerModel.KeyToBundleTimeRemaining.Add(itemID, 0);
                        itemKeyTimers.Add(itemID + ":0");
                    }
                }
            }

            //time to update
            if (requestRequired == true && itemKeyTimers.Count > 0)
            {
                // Handlers are attached before the call, so a reply raised during
                // SetBundleExpiryTime is not missed.
                playerService.BundleExpiryUpdated += onBundleExpiryUpdated;
                playerService.BundleExpiryUpdateFailed += onBundleExpiryUpdateFailed;

                // Example payload for two bundles: "a:1003600,b:0".
                string commaSeperatedTimers = string.Join(",", itemKeyTimers.ToArray());
                playerService.SetBundleExpiryTime(commaSeperatedTimers);
            }
            else if (onCompleteHandler != null)
            {
                onCompleteHandler();
            }
        }

        /// <summary>
        /// Failure ends exactly like success, and the callback carries no result, so the caller
        /// cannot tell the two apart.
        /// </summary>
        private void onBundleExpiryUpdateFailed()
        {
            // Both handlers are detached whichever event fires, so a later event does not run this
            // command's callback again.
            playerService.BundleExpiryUpdated -= onBundleExpiryUpdated;
            playerService.BundleExpiryUpdateFailed -= onBundleExpiryUpdateFailed;

            if (onCompleteHandler != null)
            {
                onCompleteHandler();
            }
        }

        private void onBundleExpiryUpdated()
        {
            playerService.BundleExpiryUpdated -= onBundleExpiryUpdated;
            playerService.BundleExpiryUpdateFailed -= onBundleExpiryUpdateFailed;

            if (onCompleteHandler != null)
            {
                onCompleteHandler();
            }
        }
    }
}
