/*
 * A reminder window that asks the player to allow push notifications for a locked chest or a new
 * quest. SetData should run before the window is shown. It picks the chest or quest title for the
 * given notification id, formats the wait time and keeps the accept callback. While the window is
 * enabled, the yes button requests permission, sets the don't-ask flag, runs the callback and
 * hides the window. The back button only hides it.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Localization;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;
using WillHero.PushNotificationsSystem;

namespace WillHero.UI
{
    public sealed class CommonRemindWindow : Window
    {
        [SerializeField]
        private ButtonComponent _reminderYes;
        [SerializeField] private TextMeshProUGUI _lockedChestTitleLabel;
        [SerializeField] private TextMeshProUGUI _questsTitleLabel;
        [SerializeField] private TextMeshProUGUI _unlockDurationLabel;
        [SerializeField] private BackButtonHandler _backButtonHandler;

        /// <summary>
        /// Set by SetData and kept until the next call, and only the yes button invokes it.
        /// </summary>
        private Action _onAccepted;

        public void SetData(PushNotificationId pushNotificationId, TimeSpan waitTime, Action onAccepted)
        {
            switch (pushNotificationId)
            {
                case PushNotificationId.LockedChest0Unlocked:
                case PushNotificationId.LockedChest1Unlocked:
                case PushNotificationId.LockedChest2Unlocked:
                case PushNotificationId.LockedChest3Unlocked:
                    _lockedChestTitleLabel.gameObject.SetActive(true);
                    _questsTitleLabel.gameObject.SetActive(false);
                    break;
                case PushNotificationId.NewQuest0Available:
                case PushNotificationId.NewQuest1Available:
                case PushNotificationId.NewQuest2Available:
                    _lockedChestTitleLabel.gameObject.SetActive(false);
                    _questsTitleLabel.gameObject.SetActive(true);
                    break;
                // Any other id logs an error and leaves both title labels as the last call set
                // them.
                default:
                    Debug.LogError("Unexpected RemindWindow usage: " + pushNotificationId);
                    break;
            }

            // Waits of an hour or more show whole hours plus the minute component, otherwise
            // minutes and seconds. For example, 90 min 30 s gives "1 h. 30 m." and 45 min 20 s
            // gives "45 m. 20 s.". 25 h 5 min gives "25 h. 5 m." because TotalHours also counts
            // days.
            _unlockDurationLabel.text = waitTime.TotalMinutes >= 60
                                            ? $"{(int)waitTime.TotalHours} {LocalizationText.GetText("h.")} {waitTime.Minutes} {LocalizationText.GetText("m.")}"
                                            : $"{waitTime.Minutes} {LocalizationText.GetText("m.")} {waitTime.Seconds} {LocalizationText.GetText("s.")}";
            _onAccepted = onAccepted;
        }

        protected override void Awake()
        {
            base.Awake();

            // Back only hides the window, so the callback does not run and the don't-ask flag is
            // not set.
            _backButtonHandler.CloseMethod = () => { this.Hide(); };
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable means clicks are handled only while the
        /// window is active.
        /// </summary>
        private void OnEnable()
        {
            _reminderYes.Click += ReminderButtonYesOnClick;
        }

        private void OnDisable()
        {
            _reminderYes.Click -= ReminderButtonYesOnClick;
        }

        private void ReminderButtonYesOnClick(ButtonComponent buttonComponent)
        {
            // Cheat: because I don't want to declare additional event. 
            MonoSingleton<PushNotifications>.Instance.AskForPermissions();

            // Set right after the permission request, before the callback runs and the window
            // hides.
            GameSettings.DontAskForNotification = true;

            _onAccepted.SafeInvoke();
            this.Hide();
        }
    }
}
