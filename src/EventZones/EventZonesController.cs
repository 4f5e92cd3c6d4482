/*
 * Runs the time-limited event zone: it fetches a server timestamp, takes the event's end date from
 * the first zone flagged as an event zone, and then either runs a countdown or, if the event is
 * already over, removes guildians from that zone's guildhalls. The constructor looks up its
 * services in AppContext.Container and subscribes to the time service, so those services must be
 * registered first, and Initialize must be called afterwards to request the timestamp. The success
 * and error paths both run the same setup once, guarded by initialized, and the caller's handler
 * fires at the end of that setup. Separately, finishing a Supreme prestige boss in an event zone
 * grants an event chest into the player's inventory.
 */
using DIFramework;
using Inventory;
using Inventory.Chests;
using Net.Services.EventIsland;
using Net.Services.Inventory;
using Net.Services.Title;
using Player;
using System;
using UI.Zone;
using UnityEngine;
using UpdateDispatch;
using World;
using World.Zones;
using World.Commands;
using PlayFab.ClientModels;
using Newtonsoft.Json;

namespace EventZones
{
    public class EventZonesController
    {
        /// <summary>
        /// Minimum seconds of unscaled time between countdown checks and OnEventTimeUpdated
        /// notifications.
        /// </summary>
        const float EVENT_TO_UPDATE_RATE_SEC = .2f;
        const string PLAYER_PREFS_EVENT_EXPIRY = "EventExpiryProp";
        const string EVENT_CHEST_ITEM_ID = "chest_event";

        public event Action<TimeSpan> OnEventTimeUpdated;
        public event Action OnEventEnded;

        WorldController worldController;
        SaveGame.SaveGameController saveGameController;
        PlayFabTimeService playFabTimeService;
        UpdateDispatcher updateDispatcher;
        InventoryService inventoryService;
        CatalogModel catalogModel;
        EventIslandService eventIslandService;

        /// <summary>
        /// Local copy of the server time, advanced each frame by OnUpdate instead of being fetched
        /// again.
        /// </summary>
        DateTime serverDateTime;
        /// <summary>
        /// Stays DateTime.MinValue until GetEventEndTime finds an event zone; if there is none, the
        /// remaining time comes out negative and the event counts as over.
        /// </summary>
        DateTime eventEndTime;
        float updateEventTimer;
        bool initialized;
        Action initializationHandler;
        ZoneModel eventZoneModel;

        public void Initialize(Action initializationHandler)
        {
            this.initializationHandler = initializationHandler;

            playFabTimeService.GetTimestamp();
        }

        public EventZonesController()
        {
            worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
            saveGameController = AppContext.Container.GetRegisteredInstance<SaveGame.SaveGameController>();
            playFabTimeService = AppContext.Container.GetRegisteredInstance<PlayFabTimeService>();
            inventoryService = AppContext.Container.GetRegisteredInstance<InventoryService>();
            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
            eventIslandService = AppContext.Container.GetRegisteredInstance<EventIslandService>();

            playFabTimeService.TimestampReceived += OnTimestampReceived;
            playFabTimeService.TimestampError += OnTimestampError;
        }

        private void OnTimestampReceived(DateTime serverDateTime)
        {
            // Both handlers are removed so that only the first reply, success or error, is acted
            // on.
            playFabTimeService.TimestampReceived -= OnTimestampReceived;
            playFabTimeService.TimestampError -= OnTimestampError;

            this.serverDateTime = serverDateTime;

            if(!initialized)
            {
                // GetEventEndTime sets eventEndTime as a side effect and returns the event zone,
                // so it must run before buildNewEvent and initializeOnTimestampReceived, which
                // both read that time.
                this.eventZoneModel = GetEventEndTime();
                buildNewEvent();
                initializeOnTimestampReceived();
                ListenForEventIslandCompletion();
            }
        }

        private void OnTimestampError(string error)
        {
            playFabTimeService.TimestampReceived -= OnTimestampReceived;
            playFabTimeService.TimestampError -= OnTimestampError;

            // Treat the event as ended if we don't have a valid timestamp
            serverDateTime = new DateTime(3000, 1, 1);


            if(!initialized)
            {
                this.eventZoneModel = GetEventEndTime();
                buildNewEvent();
                initializeOnTimestampReceived();
                ListenForEventIslandCompletion();
            }
        }

        void ListenForEventIslandCompletion()
        {
            for(int i = 0; i < worldController.WorldModel.AllZoneModels.Length; i++)
            {
                var zoneModel = worldController.WorldModel.AllZoneModels[i];

                if(zoneModel.IsEventZone)
                {
                    // Each event zone is watched for boss progress until its Supreme boss is
                    // finished.
                    zoneModel.PrestigeBossProgressUpdated += OnPrestigeBossDefeated;
                }
            }
        }

        void OnPrestigeBossDefeated(ZoneModel zoneModel)
        {
            Prestige.PrestigeDifficultyType supremeDifficultyType = Prestige.PrestigeDifficultyType.Supreme;
            // Only a boss finished on Supreme counts, and progress must be exactly 1; the zone is
            // then unsubscribed, so this controller grants the chest once per zone.
            if(zoneModel.PrestigeDifficultyType == supremeDifficultyType &&
               zoneModel.GetNormalizedPrestigeBossProgressForDifficulty(supremeDifficultyType) == 1)
            {
                zoneModel.PrestigeBossProgressUpdated -= OnPrestigeBossDefeated;
                // The grant listener is attached before GrantItem so that a grant reported during
                // that call is not missed.
                inventoryService.ItemGranted += OnItemGranted;
                inventoryService.GrantItem(EVENT_CHEST_ITEM_ID);
            }
        }

        void OnItemGranted(RawGrantedItem rawGrantedItem)
        {
            var itemModel = catalogModel.GetItemByID(rawGrantedItem.ItemID) as ChestItemModel;
            // Grants of other items are ignored, and the listener stays attached until the event
            // chest arrives.
            if(itemModel != null && itemModel.ID == EVENT_CHEST_ITEM_ID)
            {
                inventoryService.ItemGranted -= OnItemGranted;
                // The instance ID is set on the result of Clone, not on the catalog's own item.
                var chestItemModel = itemModel.Clone() as ChestItemModel;
                chestItemModel.InstanceID = rawGrantedItem.InstanceID;
                AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel.AddItemFromRawData(chestItemModel, rawGrantedItem);
            }
        }

        void buildNewEvent()
        {
            eventIslandService.GetEventIslandExpiry(onEventExpiryReceived);
        }

        private void onEventExpiryReceived(string currentEventExpiry)
        {
            // DateTime.ToString uses the current culture, so the stored expiry string matches only
            // when it was formatted under the same culture.
            var eventEndDate = eventEndTime.ToString();
            // A missing or different stored expiry marks a new event: the new expiry is saved and
            // the event zone is rebuilt with the Minimum build type, while a matching expiry
            // leaves the zone unchanged.
            if (string.IsNullOrEmpty(currentEventExpiry) || currentEventExpiry != eventEndDate)
            {
                eventIslandService.SetEventExpiry(eventEndDate, null);
                new BuildEventZoneCMD(eventZoneModel, EventZoneBuildType.Minimum).Execute();
            }
        }

        void initializeOnTimestampReceived()
        {
            initialized = true;

            // The update subscription exists only when time remains, so updateDispatcher stays
            // null for an event that has already ended.
            if(GetEventRemainingTime().TotalSeconds > 0)
            {
                updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
                updateDispatcher.Updated += OnUpdate;
            }
            else
            {
                UnequipEventZone();
            }

            initializationHandler();
        }

        private ZoneModel GetEventEndTime()
        {
            for(int i = 0; i < worldController.WorldModel.AllZoneModels.Length; i++)
            {
                var zoneModel = worldController.WorldModel.AllZoneModels[i];

                if(zoneModel.IsEventZone)
                {
                    // Only the first event zone in AllZoneModels is used, and since the date has
                    // no time part, the event ends at midnight at the start of the given day.
                    eventEndTime = new DateTime(zoneModel.EventEndYear, zoneModel.EventEndMonth, zoneModel.EventEndDay);
                    return zoneModel;
                }
            }

            return null;
        }

        private void OnUpdate()
        {
            updateEventTimer += Time.unscaledDeltaTime;
            // Using the unscaled delta keeps the countdown running when Time.timeScale changes.
            serverDateTime = serverDateTime.AddSeconds(Time.unscaledDeltaTime);

            if(updateEventTimer >= EVENT_TO_UPDATE_RATE_SEC)
            {
                // Resetting to 0 drops any overshoot; at 60 frames per second, a check happens
                // about every 12 frames.
                updateEventTimer = 0;

                var remainingTime = GetEventRemainingTime();

                if(remainingTime.TotalSeconds <= 0)
                {
                    // Unsubscribing first keeps the end sequence from running again on later
                    // frames.
                    updateDispatcher.Updated -= OnUpdate;
                    UnequipEventZone();

                    if(OnEventEnded != null)
                    {
                        OnEventEnded();
                    }

                    if(worldController.VisibleZoneController != null && worldController.VisibleZoneController.ZoneModel.IsEventZone)
                    {
                        var zoneUIController = AppContext.Container.GetRegisteredInstance<ZoneUIController>();
                        // Players viewing an event zone when it ends are moved to zone0 before the
                        // game is saved.
                        new World.Commands.FastTravelToZoneCMD("zone0", zoneUIController).Execute();
                    }

                    saveGameController.SaveGame();
                }
                else if(OnEventTimeUpdated != null)
                {
                    OnEventTimeUpdated(remainingTime);
                }
            }
        }

        private TimeSpan GetEventRemainingTime()
        {
            return eventEndTime - serverDateTime;
        }

        void UnequipEventZone()
        {
            for(int i = 0; i < worldController.WorldModel.AllZoneModels.Length; i++)
            {
                var zoneModel = worldController.WorldModel.AllZoneModels[i];

                if(zoneModel.IsEventZone)
                {
                    for(int j = 0; j < zoneModel.CityModels.Length; j++)
                    {
                        var cityModel = zoneModel.CityModels[j];
                        for(int k = 0; k < cityModel.GuildhallModels.Length; k++) 
                        {
                            var guildhallModel = cityModel.GuildhallModels[k];
                            // Each equipped guildian has its NumEquipped count lowered by one and
                            // its slot cleared, so a second pass finds the slots empty and changes
                            // nothing.
                            if (guildhallModel.GuildianItemModel != null)
                            {
                                guildhallModel.GuildianItemModel.NumEquipped--;
                                guildhallModel.GuildianItemModel = null;
                            }
                        }
                    }
                }
            }
        }

        public bool HasActiveEvents()
        {
            // Before the timestamp arrives, both times are DateTime.MinValue, so this returns
            // false.
            return (GetEventRemainingTime().TotalSeconds > 0);
        }
    }
}
