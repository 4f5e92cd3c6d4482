using System;
using AndroidNotifications;
using UnityEngine;

namespace Notifications
{
	/// <summary>
	/// Local notifications through the Android device's notification service. Each send builds a
	/// NotificationParams, with sound, vibration and light on, and schedules it for endTime.
	/// </summary>
	public class AndroidNotificationManager : INotificationManager
	{
		/// <summary>
		/// The large icon SendWithAppIcon shows: the app's own icon.
		/// </summary>
		private const string APP_ICON = "app_icon";

		/// <summary>
		/// Android needs no sign-up before notifying, so this does nothing.
		/// </summary>
		public void RegisterForNotifications()
		{
		}

		public int Send(DateTime endTime, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
		{
			return send(buildParams(endTime, title, message, smallIconColor, smallIcon, null));
		}

		public int SendWithAppIcon(DateTime endTime, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
		{
			return send(buildParams(endTime, title, message, smallIconColor, smallIcon, APP_ICON));
		}

		public void Cancel(int id)
		{
			LocalNotificationService.Cancel(id);
		}

		public void CancelAll()
		{
			LocalNotificationService.CancelAll();
		}

		private NotificationParams buildParams(DateTime endTime, string title, string message, Color smallIconColor, NotificationIcon smallIcon, string largeIcon)
		{
			NotificationParams notificationParams = new NotificationParams();
			notificationParams.EndTime = endTime;
			notificationParams.Title = title;
			notificationParams.Message = message;
			// The ticker, the line shown in the status bar on arrival, repeats the message.
			notificationParams.Ticker = message;
			notificationParams.SmallIcon = smallIcon;
			notificationParams.SmallIconColor = smallIconColor;
			notificationParams.LargeIcon = largeIcon;
			return notificationParams;
		}

		/// <summary>
		/// Returns the device's id for the notification, which is also set on the params.
		/// </summary>
		private int send(NotificationParams notificationParams)
		{
			LocalNotification notification = new LocalNotification();
			notification.FireTime = notificationParams.EndTime;
			notification.Title = notificationParams.Title;
			notification.Message = notificationParams.Message;
			notification.Ticker = notificationParams.Ticker;
			// Android names drawables in lower case, e.g. "bell".
			notification.SmallIcon = notificationParams.SmallIcon.ToString().ToLowerInvariant();
			notification.SmallIconColor = notificationParams.SmallIconColor;
			notification.LargeIcon = notificationParams.LargeIcon;
			notification.Sound = notificationParams.Sound;
			notification.Vibrate = notificationParams.Vibrate;
			notification.Light = notificationParams.Light;

			notificationParams.Id = LocalNotificationService.Schedule(notification);
			return notificationParams.Id;
		}
	}
}
