/*
 * Spawns the player's available followers, records rescues and schedules the princess steal time
 * along with its push notification. Availability and saved state live in GameData.Followers, and
 * the follower prefabs come from FollowersData. The time of the last rescue is kept in PlayerPrefs
 * under NextIntroTime. CheckFollowers decides whether an intro may be shown, Saving marks the
 * follower for a finished phase, and ResetFollowers rebuilds the live follower objects to match
 * availability.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Weapons.Bombs;
using Assets.Scripts.Services;
using UnityEngine;
using WillHero.PushNotificationsSystem;
using PlayerPrefs = Assets.Scripts.Services.PlayerPrefs;

namespace Assets.Scripts.Player.Followers
{
	public class FollowersManager : MonoSingleton<FollowersManager>
	{
		/// <summary>
		/// Seconds until the princess is stolen. This value sets both the stored steal time and the
		/// notification delay.
		/// </summary>
		public float PrincessStealTimeout;

		private readonly List<Follower> _followers = new List<Follower>(5);

        /// <summary>
        /// Returns false only while a parseable NextIntroTime is later than the current local time.
        /// A missing or unparseable value counts as intro time.
        /// </summary>
        public bool IsIntroTime
        {
            get
            {
				if (PlayerPrefs.HasKey("NextIntroTime"))
				{
                    DateTime nextIntroTime;

                    if (DateTime.TryParse(PlayerPrefs.GetString("NextIntroTime", string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.None, out nextIntroTime) && nextIntroTime > DateTime.Now)
                        return false;
				}

                return true;
            }
        }

		/// <summary>
		/// Whenever the princess is available, this restarts her steal timer and notification as a
		/// side effect. It returns false once all five listed followers are available and otherwise
		/// returns IsIntroTime.
		/// </summary>
		public bool CheckFollowers()
		{
			if (GameData.Followers.GetIsFollowerAvailable(FollowerType.Princess))
			{
				GameData.Followers.PrincessNextStealTime = UnbiasedTime.Instance.Now().AddSeconds(PrincessStealTimeout);
				MonoSingleton<PushNotifications>.Instance.RegisterNotification(PushNotificationId.PrincessStolenNotification, "Princess stolen", PrincessStealTimeout);
			}
			if (GameData.Followers.GetIsFollowerAvailable(FollowerType.Princess) && GameData.Followers.GetIsFollowerAvailable(FollowerType.Fay) &&
				GameData.Followers.GetIsFollowerAvailable(FollowerType.Falcon) && GameData.Followers.GetIsFollowerAvailable(FollowerType.Wizard) &&
                GameData.Followers.GetIsFollowerAvailable(FollowerType.Elf))
				return false;
			
			return IsIntroTime;
		}
		
		public void ResetFollowers()
		{
			foreach (var followerData in Assets.Scripts.Player.Followers.FollowersData.Instance)
			{
				// Any existing instance of this type is destroyed first, so each reset leaves at
				// most one fresh follower per data entry.
				Follower f = _followers.Find(_f => _f.FollowerType == followerData.Key);
				if (f != null)
				{
					Destroy(f.gameObject);
					_followers.Remove(f);
				}
				if (GameData.Followers.GetIsFollowerAvailable(followerData.Key))
				{
					f = Instantiate(followerData.Value.Follower);
					f.ResetPosition();
					_followers.Add(f);
				}
			}
		}
		
		public void Saving(int phase)
		{
			// Takes the first entry whose phase matches. If no entry has this phase, it logs an
			// error and changes nothing.
			var saved = Assets.Scripts.Player.Followers.FollowersData.GetElement(e => e.Value.Phase == phase);
			if (saved == null)
			{
				Debug.LogError("Unable to find follower data for phase: " + phase);
				return;
			}

			GameData.Followers.SetWasFollowerSaved(saved.Key, true);

			if (saved.Key == FollowerType.Princess)
			{
				var time = UnbiasedTime.Instance.Now().AddSeconds(PrincessStealTimeout);
				MonoSingleton<PushNotifications>.Instance.RegisterNotification(PushNotificationId.PrincessStolenNotification, "Princess stolen", PrincessStealTimeout);
				GameData.Followers.PrincessNextStealTime = time;
			}

			// The time is written in the invariant culture so that IsIntroTime parses it back the
			// same way on any device locale.
			PlayerPrefs.SetString("NextIntroTime", DateTime.Now.ToString(CultureInfo.InvariantCulture));
		}
	}
}
