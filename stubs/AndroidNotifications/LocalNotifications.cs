// Stand-in for the Android device's local notification service: it keeps the notifications it
// is asked to schedule, gives each a new id (counting from 1), and cancels them by id or all at
// once. Each notification scheduled or cancelled is printed to the log, as the device would show it.
// Everything is forgotten when the engine is reset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndroidNotifications
{
	public class LocalNotification
	{
		public int Id;
		public DateTime FireTime;
		public string Title;
		public string Message;
		public string Ticker;
		public string SmallIcon;
		public Color SmallIconColor;
		public string LargeIcon;
		public bool Sound;
		public bool Vibrate;
		public bool Light;
	}

	public static class LocalNotificationService
	{
		private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();
		private static int lastId;

		static LocalNotificationService()
		{
			Engine.Resetting += () =>
			{
				scheduled.Clear();
				lastId = 0;
			};
		}

		/// <summary>Stand-in only: the notifications scheduled and not cancelled, oldest first.</summary>
		public static IReadOnlyList<LocalNotification> Scheduled { get { return scheduled; } }

		/// <summary>Keeps the notification under a new id, which it returns and sets on the notification.</summary>
		public static int Schedule(LocalNotification notification)
		{
			notification.Id = ++lastId;
			scheduled.Add(notification);
			Debug.Log("Android notification " + notification.Id + " scheduled for " + notification.FireTime + ": " + notification.Title + " - " + notification.Message);
			return notification.Id;
		}

		/// <summary>An id that is not scheduled is ignored.</summary>
		public static void Cancel(int id)
		{
			if (scheduled.RemoveAll(n => n.Id == id) > 0) Debug.Log("Android notification " + id + " cancelled");
		}

		public static void CancelAll()
		{
			scheduled.Clear();
			Debug.Log("Android notifications: all cancelled");
		}
	}
}
