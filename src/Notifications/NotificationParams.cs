/*
 * Plain data holder describing one notification; sound, vibration and light default to on, while
 * every other field starts at its type's default.
 */
using System;
using UnityEngine;

namespace Notifications
{
    public class NotificationParams
    {
        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;

        public int Id;
        public DateTime EndTime;
        public string Title;
        public string Message;
        public string Ticker;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
    }
}
