namespace Notifications
{
	/// <summary>
	/// Small icons a local notification can show.
	/// </summary>
	public enum NotificationIcon
	{
		Bell,
	}
}
