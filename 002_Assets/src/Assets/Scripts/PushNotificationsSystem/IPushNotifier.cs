/*
 * Defines the integer ids that identify each notification kind and the platform-neutral notifier
 * contract. Ids for chest slots and quests are ranges: callers add a slot or quest index to the
 * range's base value. Registering an id again is meant to replace the earlier one.
 */
using System;

namespace WillHero.PushNotificationsSystem
{
    public enum PushNotificationId
    {
        FirstKingsRewardNotification = 0,
        SecondKingsRewardNotification = 1,
        ThirdKingsRewardNotification = 2,
        PrincessStolenNotification = 3,
        GetBackToGameNotification = 4,
        LockedChestUnlocked = 5,
        /// <summary>
        /// These alias the base value 5 and then count up implicitly, so slot 0 is 5 and slot 3 is
        /// 8, the same ids that LockedChestUnlocked plus a slot index produces.
        /// </summary>
        LockedChest0Unlocked = 5, LockedChest1Unlocked, LockedChest2Unlocked, LockedChest3Unlocked,
        // 5-20 - reserved for locked chests
        NewQuestAvailable = 20 // 20-30 - reserved for quests
        ,NewQuest0Available = 20, NewQuest1Available, NewQuest2Available
        ,EnergyRestoredCompletely = 30
        ,AdventuresPortalAvailable = 31
        ,DummyPushNotificationId = 32
    }
    
    public interface IPushNotifier
    {
        bool AreNotificationsEnabled { get; }
                                        
        void Initialize();
        void AskForPermissions();
        /// <summary>
        /// A repeatPeriod of 0 is the default when a caller gives no repeat.
        /// </summary>
        void RegisterNotification(PushNotificationId id, string bodyText, DateTime fireDateTime, long repeatPeriod = 0);
        void CancelNotification(PushNotificationId id);
    }
}
