/*
 * Schedules one local notification for the boss quest that comes off recharge soonest across all
 * active zones. Execute scans every quest node for a recharging boss with the fewest remaining
 * turns. It then starts a coroutine that cancels the notification whose id was stored in
 * PlayerPrefs, sends a new one, and stores the new id so the next run can replace it.
 */
using CoRoutine;
using DIFramework;
using Localization;
using Notifications;
using UnityEngine;
using Utils;
using World;
using World.Zones.Quests;

namespace Notifications.Commands
{
    public class SetLocalNotificationForBossCMD
    {
        private const string PLAYER_PREFS_NOTIFICATION_KEY = "LN_KEY";
        private const string LOCALIZED_STRING_TOKEN_TITLE = "notifications.bossready.title";
        private const string LOCALIZED_STRING_TOKEN_MESSAGE = "notifications.bossready.message";

        private INotificationManager notificationManager;
        private LocalizationController localizationController;
        private CoRoutineRunner coroutineRunner;
        private WorldModel worldModel;

        public SetLocalNotificationForBossCMD()
        {
            notificationManager = AppContext.Container.GetRegisteredInstance<INotificationManager>();
            localizationController = AppContext.Container.GetRegisteredInstance<LocalizationController>();
            coroutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
            worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
        }

        public void Execute()
        {
            string lowestBossZoneTitle = null;
            int lowestRechargeTurns = int.MaxValue;

            //Look for lowest run time off cooldown in all running zones
            for (int i = 0; i < worldModel.ActiveZoneModels.Count; i++)
            {
                var questNodes = worldModel.ActiveZoneModels[i].AllQuestNodeModelsInZone;
                for(int j = 0; j < questNodes.Count; j++)
                {
                    var quest = questNodes[j].CurrentQuestModel;

                    // The quest is checked for null before anything else is read from it. The
                    // strict comparison keeps the first boss found when two share the lowest
                    // count.
                    if(quest != null
                        && quest.QuestType == QuestType.Boss
                        && quest.IsRecharging
                        && lowestRechargeTurns > quest.GetRemainingRechargeTurns())
                    {
                        lowestBossZoneTitle = worldModel.ActiveZoneModels[i].zoneTitle;
                        lowestRechargeTurns = quest.GetRemainingRechargeTurns();
                    }
                }
            }

            // int.MaxValue remains only when no recharging boss was found; then nothing is
            // scheduled and any earlier notification stays in place.
            if (lowestRechargeTurns != int.MaxValue)
            {
                coroutineRunner.StartCoroutine(DelayedNotifications(lowestRechargeTurns, lowestBossZoneTitle));
            }
        }

        private System.Collections.IEnumerator DelayedNotifications(int lowestRechargeTurns, string zoneTitle)
        {
            // Waits one frame before touching the notification manager; after a cancel, another
            // frame passes before the new notification is sent.
            yield return null;

            if (PlayerPrefs.HasKey(PLAYER_PREFS_NOTIFICATION_KEY))
            {
                int existingNotificationID = PlayerPrefs.GetInt(PLAYER_PREFS_NOTIFICATION_KEY);
                notificationManager.Cancel(existingNotificationID);
                yield return null;
            }

            string message = localizationController.GetTranslationForToken(LOCALIZED_STRING_TOKEN_MESSAGE);
            // The localized message is a format string whose {0} receives the zone title.
            message = string.Format(message, zoneTitle);
            System.DateTime rechargeTime = System.DateTime.Now;
            // Each remaining turn counts as one second, so 90 turns fire the notification 90
            // seconds from now, in local time.
            rechargeTime = rechargeTime.AddSeconds(lowestRechargeTurns);
            int lastNotificationID = notificationManager.Send(rechargeTime,
                localizationController.GetTranslationForToken(LOCALIZED_STRING_TOKEN_TITLE),
                message, Color.black, NotificationIcon.Bell);

            PlayerPrefs.SetInt(PLAYER_PREFS_NOTIFICATION_KEY, lastNotificationID);
        }
    }
}
