/*
 * Satisfies INotificationManager without scheduling anything: both send methods return -1 as the
 * notification id, and registering or cancelling has no effect.
 */
using System;
namespace Notifications
{
    public class IOSNotificationManager : INotificationManager
    {
        public void RegisterForNotifications() { }

        public int Send(DateTime endTime, string title, string message, UnityEngine.Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            return -1;
        }

        public int SendWithAppIcon(DateTime endTime, string title, string message, UnityEngine.Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            return -1;
        }

        public void Cancel(int id)
        {

        }
        public void CancelAll()
        {

        }
    }

}
