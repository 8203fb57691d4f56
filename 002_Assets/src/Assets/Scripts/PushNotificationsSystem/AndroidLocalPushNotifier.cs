/*
 * Adapts the notifier interface to Android local notifications: Initialize creates one
 * high-importance channel, and every notification is posted to that channel with the enum id as
 * its integer id. Registering cancels that id first, so each id has at most one pending post from
 * this class, and the same integer lets CancelNotification find it.
 */
using System;
using PartaGames.Android;
using WillHero.PushNotificationsSystem;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.PushNotificationsSystem
{
    public class AndroidLocalPushNotifier : IPushNotifier
    {
        private const string ChannelIdDefault = "WillHeroDefaultChannelId";

        /// <summary>
        /// Always reports enabled, so callers' enabled checks never skip scheduling on Android.
        /// </summary>
        bool IPushNotifier.AreNotificationsEnabled
        {
            get { return true; }
        }

        void IPushNotifier.Initialize()
        {
            LocalNotificationUnity.CreateChannel(ChannelIdDefault, "Default", "Will Hero Default Channel",
                NotificationImportance.High, true, true);
        }

        void IPushNotifier.AskForPermissions()
        {
            // Android doesn't need this
        }

        void IPushNotifier.RegisterNotification(PushNotificationId id, string bodyText,
            DateTime fireDateTime, long repeatPeriod)
        {
            // To prevent duplicate notifications
            ((IPushNotifier)this).CancelNotification(id);

            // The (int)id cast must match the one in CancelNotification, or a cancel will not find
            // this notification.
            LocalNotificationUnity.SendNotification(ChannelIdDefault, "Will Hero", bodyText, fireDateTime, (int)id);
        }

        void IPushNotifier.CancelNotification(PushNotificationId id)
        {
            LocalNotificationUnity.CancelNotification((int)id);
        }
    }
}
