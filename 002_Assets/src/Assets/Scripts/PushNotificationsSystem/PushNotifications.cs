/*
 * Wraps a platform notifier in a scene singleton that localizes texts, computes fire times and
 * maps chest slots and quest indices to notification ids. Awake builds and initializes the
 * notifier before Start or any public call uses it. Start schedules a reminder to return to the
 * game and starts the OneSignal SDK. King's reward, locked chest and quest pushes are scheduled
 * and cancelled on request. A pause longer than an hour re-registers the return reminder.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Localization;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.LockedChests;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace WillHero.PushNotificationsSystem
{
    public class PushNotifications : MonoSingleton<PushNotifications>
    {
        public bool AreNotificationsEnabled
        {
            get { return _pushNotifier.AreNotificationsEnabled; }
        }

        /// <summary>
        /// Read at indices 0 to 5 by GetKingsChestSpawnInterval, so it needs at least six entries.
        /// </summary>
        [SerializeField] private int[] _kingsChestSpawnIntervals;
        [SerializeField] private int _getBackToGameNotificationDelay;
        [SerializeField] private long _getBackToGameNotificationRepeatPeriod;

        private IPushNotifier _pushNotifier;

        /// <summary>
        /// Holds the time of the last pause, so the resume branch can measure how long the app was
        /// away.
        /// </summary>
        private DateTime _pauseTimer;

        protected override void Awake()
        {
            base.Awake();
            
            // This must run before any other member is used, because they all go through
            // _pushNotifier.
            _pushNotifier = new AndroidLocalPushNotifier();

            _pushNotifier.Initialize();
        }

        private void Start()
        {
            // Schedule a push when the player returns to app
            RegisterNotification(PushNotificationId.GetBackToGameNotification, "Your Princess needs you, get back to the game!",
                DateTime.Now.AddSeconds(_getBackToGameNotificationDelay), _getBackToGameNotificationRepeatPeriod);
            
            
            // OneSignal interface
            OneSignal.StartInit("ONESIGNAL_APP_ID_PLACEHOLDER")
                .Settings(new System.Collections.Generic.Dictionary<string, bool>
                {
                    { "kOSSettingsAutoPrompt"            , true },
                    { "kOSSettingsInAppLaunchURL"        , true }
                })
                .EndInit();
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
        }

        public void AskForPermissions()
        {
            _pushNotifier.AskForPermissions();
        }

        /// <summary>
        /// Maps chests collected to seconds. For example, 0 gives 0, 3 gives entry 2, and any count
        /// above 5 uses entry 5.
        /// </summary>
        public int GetKingsChestSpawnInterval(int kingsChestsCollected)
        {
             return kingsChestsCollected > 5
                             ? _kingsChestSpawnIntervals[5]
                             : kingsChestsCollected == 0
                                 ? 0
                                 : _kingsChestSpawnIntervals[kingsChestsCollected - 1];
        }

        public void RegisterNotification(PushNotificationId id, string bodyText,
            DateTime fireDateTime, long repeatPeriod = 0)
        {
            // The text is passed through LocalizationText.GetText here, so callers pass the source
            // text rather than a localized string.
            _pushNotifier.RegisterNotification(id, LocalizationText.GetText(bodyText), fireDateTime, repeatPeriod);
        }

        public void RegisterNotification(PushNotificationId id, string bodyText, double delay, long repeatPeriod = 0)
        {
            // delay is in seconds from now.
            RegisterNotification(id, bodyText, DateTime.Now.AddSeconds(delay), repeatPeriod);
        }

        public void CancelNotification(PushNotificationId id)
        {
            _pushNotifier.CancelNotification(id);
        }

        /// <summary>
        /// A negative initialInterval means the interval is derived from the number of king chests
        /// collected. With an interval of 300, the first push fires in 300 s, the second in 3900 s,
        /// and the third always fires 24 h from now, whatever the interval is.
        /// </summary>
        public void ScheduleNotifications(float initialInterval = -1)
        {
            if (!AreNotificationsEnabled)
                return;
            
            if (initialInterval < 0)
                initialInterval = GetKingsChestSpawnInterval((int) GameSettings.KingChestsAmount);

            // Schedule First King's Reward Notification push
            RegisterNotification(PushNotificationId.FirstKingsRewardNotification, "King has sent you a reward for your bravery",
                DateTime.Now.AddSeconds(initialInterval));

            // Schedule Second King's Reward Notification push
            RegisterNotification(PushNotificationId.SecondKingsRewardNotification, "Don't forget to collect your reward!",
                DateTime.Now.AddSeconds(initialInterval + 60*60));

            // Schedule Third King's Reward Notification push
            RegisterNotification(PushNotificationId.ThirdKingsRewardNotification, "King's reward still waiting for you",
                DateTime.Now.AddSeconds(60*60*24));
        }
        
        public void ScheduleLockedChestNotification(int chestSlotIndex)
        {
            // A push is made only for a slot that is unlocking, because only then does the slot
            // have an unlock time to fire at.
            if (GameData.LockedChests.GetChestSlotState(chestSlotIndex).Value ==
                ChestSlot.SlotState.UnlockInProgress)
            {
                // Schedule Locked Chest push
                RegisterNotification(PushNotificationId.LockedChestUnlocked + chestSlotIndex, 
                    $"{GameData.LockedChests.GetLockedChestRarityBySlotIndex(chestSlotIndex)} has been unlocked!",
                    GameData.LockedChests.GetUnlockDateTime(chestSlotIndex));
            }
            else
            {
                Debug.LogError(
                    $"Unexpected chest slot state: '{GameData.LockedChests.GetChestSlotState(chestSlotIndex).Value}'. Push won't be created.");
            }
        }

        /// <summary>
        /// ScheduleLockedChestNotification does not check whether notifications are enabled, so
        /// this method adds that guard.
        /// </summary>
        public void TryScheduleLockedChestNotification(int chestSlotIndex)
        {
            if (AreNotificationsEnabled)
                ScheduleLockedChestNotification(chestSlotIndex);
        }

        public void CancelLockedChestNotification(int chestSlotIndex)
        {
            CancelNotification(PushNotificationId.LockedChestUnlocked + chestSlotIndex);
        }

        public void ScheduleQuestNotification(int questIndex)
        {
            // A quest id of -1 means no quest is active at that index, so the next daily quest's
            // time is the moment to notify.
            if (GameData.DailyQuests.GetQuestId(questIndex) == -1)
            {
                // Schedule New Quest push
                RegisterNotification(PushNotificationId.NewQuestAvailable + questIndex, 
                    LocalizationText.GetText("You have received a new quest!"),
                    GameData.DailyQuests.GetNextDailyQuestDateTime(questIndex));
            }
            else
            {
                Debug.LogError("Prevented creation of a push for quest in progress!");
            }
        }
        
        public void CancelQuestNotification(int questIndex)
        {
            CancelNotification(PushNotificationId.NewQuestAvailable + questIndex);
        }

        /// <summary>
        /// Unity calls this with true when the app pauses and with false when it resumes.
        /// </summary>
        private void OnApplicationPause(bool status)
        {
            if (status)
            {
                _pauseTimer = DateTime.Now;
            }
            else
            {
                // If no pause was recorded, _pauseTimer keeps its default DateTime.MinValue, so
                // the gap counts as over an hour. Re-registering the same id replaces the pending
                // reminder and does not add a second one.
                if ((DateTime.Now - _pauseTimer).TotalSeconds > 60*60)
                {
                    PushNotifications.Instance.RegisterNotification(PushNotificationId.GetBackToGameNotification,
                                                                    "Your Princess needs you, get back to the game!",
                                                                    DateTime.Now.AddSeconds(_getBackToGameNotificationDelay),
                                                                    _getBackToGameNotificationRepeatPeriod);
                }
            }
        }
    }
}
