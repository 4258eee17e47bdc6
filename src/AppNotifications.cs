/*
 * Thin notification front end: registration and permission count as already granted, and
 * scheduling and cancelling go straight to AndroidLocalNotifications by ID.
 */
using System;
using UnityEngine;

public class AppNotifications {
    public static void RegisterForNotifications(System.Action afterRequester) {
        // On android nothing must be done
        if (afterRequester != null)
            afterRequester();
    }

    public static bool HasAskedPermission() {
        return true;
    }

    public static void ScheduleLocal(string localNotificationID, string title, string message, DateTime dueDateUTC) {
        // The UTC due time is converted to local time and pushed 10 seconds later.
        DateTime dueDate = dueDateUTC.ToLocalTime().AddSeconds(10); // this is to avoid issues with millisec too
        AndroidLocalNotifications.ScheduleLocalNotification(localNotificationID, title, message, dueDate);
    }

    public static void CancelLocal(string localNotificationID) {
        AndroidLocalNotifications.CancelLocalNotification(localNotificationID);
    }
}
