// Stands in for the Android local-notification plug-in: inert, headless no notification is shown.
using System;

public static class AndroidLocalNotifications
{
	public static void ScheduleLocalNotification(string id, string title, string message, DateTime due) { }

	public static void CancelLocalNotification(string id) { }
}
