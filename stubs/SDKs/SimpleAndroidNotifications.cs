// Stand-in for the Simple Android Notifications plugin (Assets.SimpleAndroidNotifications: NotificationManager,
// Enums.NotificationIcon); a plain replacement that prints and records the pending notifications for tests.
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications.Enums;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon
    {
        Event
    }
}

namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// Pending holds the notifications scheduled and not cancelled, in the order they were sent; ids increase from 1
    /// in each run.
    /// </summary>
    public static class NotificationManager
    {
        public class Notification
        {
            public int Id { get; }
            public string Message { get; }

            public Notification(int id, string message)
            {
                Id = id;
                Message = message;
            }
        }

        private static readonly List<Notification> pending = new List<Notification>();
        private static int lastId;

        public static IReadOnlyList<Notification> Pending => pending;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color color,
            NotificationIcon smallIcon = NotificationIcon.Event)
        {
            var notification = new Notification(++lastId, message);
            pending.Add(notification);
            Debug.Log("Notification " + notification.Id + " scheduled in " + delay + ": " + title + " - " + message);
            return notification.Id;
        }

        public static void Cancel(int id)
        {
            int removed = pending.RemoveAll(notification => notification.Id == id);
            Debug.Log("Notification " + id + (removed > 0 ? " cancelled" : " was not pending"));
        }
    }
}
