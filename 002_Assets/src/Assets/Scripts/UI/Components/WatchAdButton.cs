/*
 * Fillable button that offers a gold rewarded ad and counts down to the next one. Initialize
 * subscribes to GameSettings.NextAdTime and copies its current value into _finalTimestamp. Each
 * frame, Update turns the time left into fill progress and an hours/minutes/seconds label. A click
 * requests an ad tagged "gold". When AdManager reports that tag finished, the next ad time moves
 * GoldAdsPeriod seconds ahead and the reward window opens. The filled state decides whether the
 * countdown label or the text label is visible.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.UI.Windows.RewardWindows;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public sealed class WatchAdButton : FillableButton
    {
        #region Fields

        [SerializeField]
        private TextMeshProUGUI _textLabel;

        [SerializeField]
        private TextMeshProUGUI _timeoutLabel;

        [SerializeField]
        private string _format;

        [SerializeField]
        private AdRewardWindow _adRewardWindow;

        private DateTime _finalTimestamp;

        #endregion

        #region Public properties

        /// <summary>
        /// Reports only whether the ad provider has a rewarded video ready; the cooldown is not
        /// checked.
        /// </summary>
        public bool IsAvailable
        {
            get { return AdManager.Instance.IsRewardedVideoAdReady; }
        }

        #endregion

        #region Unity messages

        protected override void Awake()
        {
            base.Awake();

            Click += OnClick;
            AdManager.AdFinished += AdManagerOnAdFinished;
        }

        protected override void Update()
        {
            var timeRemaining = _finalTimestamp - UnbiasedTime.Instance.Now();

            // Progress rises from 0 to 1 over the period: with GoldAdsPeriod 300 and 75 seconds
            // left, the result is 1 - 75/300 = 0.75. Once the deadline has passed, timeRemaining
            // is negative and the computed value is above 1.
            Progress.Value = 1 - ((float)timeRemaining.TotalSeconds / GameSettings.GoldAdsPeriod);

            // _format receives hours, minutes and seconds as arguments 0, 1 and 2. TimeSpan.Hours
            // leaves out whole days, and after the deadline all three parts are negative.
            _timeoutLabel.text = string.Format(_format, timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Click -= OnClick;
            AdManager.AdFinished -= AdManagerOnAdFinished;

            // Removed here because the subscription is made in Initialize rather than in Awake.
            GameSettings.NextAdTime.Changed -= NextAdTimeChanged;
        }

        #endregion

        #region Event handlers

        #region Button event handlers

        private void OnClick(ButtonComponent buttonComponent)
        {
            // Success only hides the button at once; the reward and the new cooldown are handled
            // in AdManagerOnAdFinished.
            AdManager.Instance.ShowRewardedAd("gold", result => { if (result) Hide(true); });
        }

        #endregion

        #endregion

        #region AdManager event handlers

        private void AdManagerOnAdFinished(string adTag)
        {
            if (adTag =="gold")
            {
                // This button observes NextAdTime.Changed, so its countdown takes the new deadline
                // from this assignment.
                GameSettings.NextAdTime.Value = UnbiasedTime.Instance.Now().AddSeconds(GameSettings.GoldAdsPeriod);

                _adRewardWindow.Show();
            }
        }
        #endregion

        #region Public methods

        public override void Initialize()
        {
            base.Initialize();

            GameSettings.NextAdTime.Changed += NextAdTimeChanged;
            // A direct call seeds _finalTimestamp from the stored value without waiting for the
            // next change.
            NextAdTimeChanged(GameSettings.NextAdTime.Value);
        }

        #endregion

        protected override void IsFilledOnChanged(bool flag)
        {
            base.IsFilledOnChanged(flag);

            if (flag)
            {
                _timeoutLabel.gameObject.SetActive(false);
                _textLabel.gameObject.SetActive(true);  
            }
            else
            {
                _timeoutLabel.gameObject.SetActive(true);
                _textLabel.gameObject.SetActive(false);
            }
        }

        #region Private methods

        private void NextAdTimeChanged(DateTime newTimeStamp)
        {
            _finalTimestamp = newTimeStamp;
        }

        #endregion

    }
}
