// Stands in for the Android local-notification plug-in: inert, it records what is scheduled and
// cancelled (Scheduled maps each pending id to its due time).
using System;
using System.Collections.Generic;

public static class AndroidLocalNotifications
{
	public static readonly Dictionary<string, DateTime> Scheduled = new Dictionary<string, DateTime>();
	public static readonly List<string> Cancelled = new List<string>();

	public static void ScheduleLocalNotification(string id, string title, string message, DateTime due) { Scheduled[id] = due; }

	public static void CancelLocalNotification(string id)
	{
		Scheduled.Remove(id);
		Cancelled.Add(id);
	}
}
