/*
 * Implements IPushNotifier with Android local notifications. Each notification goes to the single
 * channel created in Initialize, and the PushNotificationId's integer value serves as the
 * notification id. Nothing is asked of the user, and notifications always report as enabled.
 */
using PartaGames.Android;

namespace WillHero.PushNotificationsSystem
{
	public class AndroidLocalPushNotifier : IPushNotifier
	{
		const string ChannelIdDefault = "WillHeroDefaultChannelId";

		bool IPushNotifier.AreNotificationsEnabled
		{
			get
			{
				return true;
			}
		}

		void IPushNotifier.Initialize()
		{
			LocalNotificationUnity.CreateChannel(
				ChannelIdDefault,
				"Default",
				"Will Hero Default Channel",
				NotificationImportance.Default,
				true,
				true);
		}

		void IPushNotifier.AskForPermissions()
		{
		}

		/// <summary>
		/// Cancels any pending notification with the same id before scheduling, so registering an
		/// id again replaces the old notification instead of adding a second one.
		/// </summary>
		void IPushNotifier.RegisterNotification(PushNotificationId id, string bodyText, System.DateTime fireDateTime, long repeatPeriod)
		{
			((IPushNotifier)this).CancelNotification(id);
			LocalNotificationUnity.SendNotification(ChannelIdDefault, "Will Hero", bodyText, fireDateTime, (int)id);
		}

		void IPushNotifier.CancelNotification(PushNotificationId id)
		{
			LocalNotificationUnity.CancelNotification((int)id);
		}
	}
}
