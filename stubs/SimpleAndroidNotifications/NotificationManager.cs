// Stands in for Simple Android Notifications, a device service: it prints what is scheduled and keeps the ids until cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell
    }

    public static class NotificationManager
    {
        private static readonly HashSet<int> scheduled = new HashSet<int>();
        private static int lastId;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            scheduled.Add(++lastId);
            Debug.Log("Notification " + lastId + " in " + delay + ": " + title + ": " + message);
            return lastId;
        }

        public static void Cancel(int id)
        {
            if (scheduled.Remove(id))
            {
                Debug.Log("Notification " + id + " cancelled");
            }
        }
    }
}
