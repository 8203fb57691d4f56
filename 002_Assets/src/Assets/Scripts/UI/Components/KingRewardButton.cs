/*
 * Drives a fill button whose progress tracks the time left until the next gift. Initialize
 * subscribes to the next gift time and to the king chests amount, then calls both handlers once so
 * the cached end time and interval are set right away. Each frame, Update turns the remaining span
 * into a progress value and a countdown label. IsFilledOnChanged switches between the countdown
 * labels and the ready text.
 */
using System;

using Assets.Scripts.Extentions;

using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public class KingRewardButton : FillableButton
    {
        /// <summary>
        /// This is the moment the next gift becomes available, copied from GameData.NextGiftTime
        /// each time that value changes.
        /// </summary>
        private DateTime _finalTimestamp;
        /// <summary>
        /// This is the full spawn interval in seconds for the current chest amount, used as the
        /// denominator of the progress.
        /// </summary>
        private float _interval;

        [SerializeField]
        private string _format;

        [SerializeField]
        private GameObject _nextRewardLabel;

        [SerializeField]
        private TextMeshProUGUI _textLabel;

        [SerializeField]
        private TextMeshProUGUI _timeoutLabel;


        #region MONOBEHAVIOUR
        protected override void Update()
        {
            var span = _finalTimestamp - UnbiasedTime.Instance.Now();
            // Progress rises from 0 toward 1 as the deadline nears. For example, with a 3600
            // second interval and 900 seconds left it is 1 - 900/3600 = 0.75.
            Progress.Value = 1f - (float)span.TotalSeconds / _interval;
            // span.Hours is only the hour part of the span and leaves out whole days. _format gets
            // hours, minutes and seconds as arguments 0, 1 and 2.
            _timeoutLabel.text = string.Format(_format, span.Hours, span.Minutes, span.Seconds);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // This removes the subscriptions made in Initialize. Removing a handler that was never
            // added does nothing, so this is harmless even if Initialize never ran.
            Services.GameData.NextGiftTime.Changed -= NextGiftTimeOnChanged;
            Services.GameSettings.KingChestsAmount.Changed -= KingChestsAmountOnChanged;
        }
        #endregion
        #region IMPLEMENTATION
        public override void Initialize()
        {
            base.Initialize();
            Services.GameData.NextGiftTime.Changed += NextGiftTimeOnChanged;
            // This primes _finalTimestamp with the current value, because Changed only fires on
            // later updates.
            NextGiftTimeOnChanged(Services.GameData.NextGiftTime.Value);

            Services.GameSettings.KingChestsAmount.Changed += KingChestsAmountOnChanged;
            KingChestsAmountOnChanged((int)Services.GameSettings.KingChestsAmount);
        }

        protected override void IsFilledOnChanged(bool flag)
        {
            base.IsFilledOnChanged(flag);
            // When filled, only the ready text shows. Otherwise the countdown and, if assigned,
            // the next-reward label show instead.
            if (flag)
            {
                if (_nextRewardLabel != null)
                {
                    _nextRewardLabel.gameObject.SetActive(false);
                }
                _timeoutLabel.gameObject.SetActive(false);
                _textLabel.gameObject.SetActive(true);
            }
            else
            {
                if (_nextRewardLabel != null)
                {
                    _nextRewardLabel.gameObject.SetActive(true);
                }
                _timeoutLabel.gameObject.SetActive(true);
                _textLabel.gameObject.SetActive(false);
            }
        }
        private void NextGiftTimeOnChanged(DateTime newTimeStamp)
        {
            _finalTimestamp = newTimeStamp;
        }

        private void KingChestsAmountOnChanged(int value)
        {
            // The interval is looked up from the current KingChestsAmount setting, which is read
            // again rather than taken from the value parameter.
            _interval = MonoSingleton<WillHero.PushNotificationsSystem.PushNotifications>.Instance.GetKingsChestSpawnInterval((int)Services.GameSettings.KingChestsAmount);
        }
        #endregion
    }
}
