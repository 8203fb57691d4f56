/*
 * Dialog that offers a reminder when a locked chest finishes unlocking. Setting SlotIndex looks up
 * that slot's chest rarity and unlock time and writes the formatted duration to the label, so it
 * must be set before the window is shown. Confirming asks for push-notification permission, stops
 * further prompts, schedules the notification for the stored slot and closes the window.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Localization;
using WillHero.PushNotificationsSystem;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using System;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.LockedChests
{
    public sealed class AcceptChestRemindWindow : Window
    {
        #region Fields
        [SerializeField]
        private ButtonComponent _reminderYes;
        [SerializeField]
        private TextMeshProUGUI _unlockDurationLabel;
        [SerializeField]
        private BackButtonHandler _backButtonHandler;

        private int _slotIndex;
        #endregion

        #region Properties
        public int SlotIndex
        {
            get { return _slotIndex; }
            set
            {
                _slotIndex = value;

                // The rarity of the chest in the slot selects its description; UnlockTime is read
                // as seconds.
                var unlockDuration = TimeSpan.FromSeconds(SingletonResourcesAsset<LockedChestsDescriptions>.Instance[GameData.LockedChests.GetLockedChestRarityBySlotIndex(value)].UnlockTime);

                // Durations of an hour or more show whole hours and minutes and drop the seconds,
                // so 5400 gives "1 h. 30 m."; shorter ones show minutes and seconds, so 300 gives
                // "5 m. 0 s.".
                _unlockDurationLabel.text = unlockDuration.TotalMinutes >= 60
                    ? String.Format("{0} {1} {2} {3}", (int)unlockDuration.TotalHours, LocalizationText.GetText("h."), unlockDuration.Minutes, LocalizationText.GetText("m."))
                    : String.Format("{0} {1} {2} {3}", unlockDuration.Minutes, LocalizationText.GetText("m."), unlockDuration.Seconds, LocalizationText.GetText("s."));
            }
        }
        #endregion

        #region Methods
        protected override void Awake()
        {
            base.Awake();
            _backButtonHandler.CloseMethod = () => Hide(false);
        }

        private void OnEnable()
        {
            // Subscribing on enable and unsubscribing on disable keeps a single handler attached
            // across repeated show and hide cycles.
            _reminderYes.Click += ReminderButtonYesOnClick;
        }

        private void OnDisable()
        {
            _reminderYes.Click -= ReminderButtonYesOnClick;
        }

        private void ReminderButtonYesOnClick(ButtonComponent buttonComponent)
        {
            PushNotifications.Instance.AskForPermissions();
            // Set before scheduling, so the notification prompt is not offered again even if
            // scheduling has no effect.
            GameSettings.DontAskForNotification = true;
            PushNotifications.Instance.ScheduleLockedChestNotification(_slotIndex);
            Hide(false);
        }
        #endregion
    }
}
