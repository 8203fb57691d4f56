// Stand-in for the Parta Games "Local Notification for Android" plug-in: keeps the channels and the scheduled notifications instead of handing them to Android.
using System;
using System.Collections.Generic;

namespace PartaGames.Android
{
	public enum NotificationImportance
	{
		Default = 3,
		High = 4
	}

	public static class LocalNotificationUnity
	{
		public sealed class Notification
		{
			public string ChannelId;
			public string Title;
			public string Text;
			public DateTime FireDate;
		}

		/// <summary>Channels created, by id (device side, kept for tests to read).</summary>
		public static readonly Dictionary<string, NotificationImportance> Channels = new Dictionary<string, NotificationImportance>();
		/// <summary>Notifications waiting to fire, by notification id.</summary>
		public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();
		/// <summary>Every id cancelled, in order.</summary>
		public static readonly List<int> Cancelled = new List<int>();

		public static void CreateChannel(string id, string title, string description, NotificationImportance importance, bool enableLights, bool enableVibration)
		{
			Channels[id] = importance;
		}

		public static void SendNotification(string channelId, string title, string text, DateTime fireDate, int notificationId)
		{
			Scheduled[notificationId] = new Notification { ChannelId = channelId, Title = title, Text = text, FireDate = fireDate };
		}

		public static void CancelNotification(int notificationId)
		{
			Scheduled.Remove(notificationId);
			Cancelled.Add(notificationId);
		}

		/// <summary>Host side: forgets everything (tests).</summary>
		public static void Reset()
		{
			Channels.Clear();
			Scheduled.Clear();
			Cancelled.Clear();
		}
	}
}
