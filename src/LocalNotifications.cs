/*
 * Schedules Android local notifications through SimpleAndroidNotifications. The id of the
 * free-plays notification is kept in PlayerPrefs under a fixed key, so it can be cancelled later,
 * even in another session. Sending a new plays notification first cancels the stored one, so at
 * most one is tracked at a time. Prize notifications are not recorded, so each call schedules its
 * own notification.
 */
using System;
using Assets.SimpleAndroidNotifications.Enums;
using UnityEngine;

namespace DealOrNoDeal
{
    public class LocalNotifications
    {
        private const string playsKey = "4Plays";
        private const string notificationTitle = "Deal or no Deal";
        private const string playsNotificationMessage = "Your free games are ready to play! Let's start dealing!";
        private const string prizeNotificationMessage = " has been awarded. Come see if you won!";

        public LocalNotifications() { }

        public void SendPlaysReadyNotification(double fromSeconds)
        {
            // Cancelling first replaces any earlier plays notification, rather than letting two
            // fire.
            CancelPlaysReadyNotification();
            var notificationId = Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon
            (
                delay: TimeSpan.FromSeconds(fromSeconds),
                title: notificationTitle,
                message: playsNotificationMessage,
                color: new Color(0, 0.6f, 1),
                smallIcon: NotificationIcon.Event
            );
            PlayerPrefs.SetInt(playsKey, notificationId);
        }

        public void CancelPlaysReadyNotification()
        {
            if (PlayerPrefs.HasKey(playsKey))
            {
                var notificationId = PlayerPrefs.GetInt(playsKey);
                // The key is deleted before cancelling, so a second cancel call does nothing. If
                // no key exists, nothing happens at all.
                PlayerPrefs.DeleteKey(playsKey);
                Assets.SimpleAndroidNotifications.NotificationManager.Cancel
                (
                    id: notificationId
                );
            }
        }

        public void SendPrizeNotification(string prizeName, double fromSeconds)
        {
            var notificationId = Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon
            (
                delay: TimeSpan.FromSeconds(fromSeconds),
                title: notificationTitle,
                message: prizeName + prizeNotificationMessage,
                color: new Color(0, 0.6f, 1),
                smallIcon: NotificationIcon.Event
            );
        }
    }
}
