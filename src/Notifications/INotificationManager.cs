using System;
using UnityEngine;

namespace Notifications
{
	/// <summary>
	/// Schedules local notifications on the device. Send returns the id that Cancel takes.
	/// </summary>
	public interface INotificationManager
	{
		void RegisterForNotifications();
		int Send(DateTime endTime, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell);
		int SendWithAppIcon(DateTime endTime, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell);
		void Cancel(int id);
		void CancelAll();
	}
}
