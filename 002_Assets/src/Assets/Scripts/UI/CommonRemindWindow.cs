/*
 * Shows a reminder that offers to enable push notifications, with a title chosen by notification
 * kind and a formatted wait time. SetData picks the title, fills the duration text and stores the
 * accept callback. Clicking yes requests permissions, marks the prompt as answered, runs that
 * callback and hides the window. The back button hides it without running the callback.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Localization;
using WillHero.PushNotificationsSystem;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.LockedChests;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.UI
{
    public sealed class CommonRemindWindow : Window
    {
        [SerializeField] private ButtonComponent _reminderYes;

        [SerializeField] private TextMeshProUGUI _lockedChestTitleLabel;
        [SerializeField] private TextMeshProUGUI _questsTitleLabel;
        [SerializeField] private TextMeshProUGUI _unlockDurationLabel;

        [SerializeField] private BackButtonHandler _backButtonHandler;

        private System.Action _onAccepted;

        public void SetData(PushNotificationId pushNotificationId, System.TimeSpan waitTime, System.Action onAccepted)
        {
            switch (pushNotificationId)
            {
                case PushNotificationId.LockedChestUnlocked:
                {
                    _lockedChestTitleLabel.gameObject.SetActive(true);
                    _questsTitleLabel.gameObject.SetActive(false);
                    break;
                }
                case PushNotificationId.NewQuestAvailable:
                {
                    _lockedChestTitleLabel.gameObject.SetActive(false);
                    _questsTitleLabel.gameObject.SetActive(true);
                    break;
                }
                default:
                {
                    // Other ids leave both title labels as they were from earlier use.
                    Debug.LogError("Unexpected RemindWindow usage: " + pushNotificationId);
                    break;
                }
            }

            // From one hour up, whole hours and leftover minutes are shown, so 90 minutes gives 1
            // and 30. Below that, minutes and seconds are shown, so 125 seconds gives 2 and 5.
            _unlockDurationLabel.text = waitTime.TotalMinutes >= 60
                ? $"{(int)waitTime.TotalHours} {LocalizationText.GetText("h.")} {waitTime.Minutes} {LocalizationText.GetText("m.")}"
                : $"{waitTime.Minutes} {LocalizationText.GetText("m.")} {waitTime.Seconds} {LocalizationText.GetText("s.")}";

            _onAccepted = onAccepted;
        }

        protected override void Awake()
        {
            base.Awake();

            // Back navigation hides the window without asking for permissions or invoking the
            // callback.
            _backButtonHandler.CloseMethod = () => Hide(false);
        }

        private void OnEnable()
        {
            // Pairing this with the unsubscribe in OnDisable keeps one handler per enable, so
            // reopening the window does not fire the accept path twice.
            _reminderYes.Click += ReminderButtonYesOnClick;
        }

        private void OnDisable()
        {
            _reminderYes.Click -= ReminderButtonYesOnClick;
        }

        private void ReminderButtonYesOnClick(ButtonComponent buttonComponent)
        {
            PushNotifications.Instance.AskForPermissions();
            GameSettings.DontAskForNotification = true;
            _onAccepted.SafeInvoke();
            Hide(false);
        }
    }
}
