/*
 * Runs the king's chest reward window. Show plays the chest's intro animation, and when that ends
 * OpenChest sets the reward amounts, schedules the next gift and plays the Open animation. After a
 * real-time delay the rewards fly into the shared labels and the close and back controls unlock.
 * After the Open animation, the next-chest countdown appears, along with the notification reminder
 * when it is allowed. A watched rewarded ad with the matching tag displays the same rewards again
 * on top of the current labels. ShowReminderBlock is a separate entry that shows only the
 * countdown and reminder, and dismissing it then opens the start menu.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.UI.Components;
using Assets.Scripts.Services;
using Assets.Scripts.Tutorial;
using TMPro;
using UnityEngine;
using WillHero.PushNotificationsSystem;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
    public sealed class KingsChestWindow : RewardWindow
    {
        [SerializeField]
        private TextLocalizator _title;
        [SerializeField]
        private string _chestClosedTitle;
        [SerializeField]
        private string _chestOpenTitle;
        [SerializeField]
        private float _rewardsSpawnDelay;

        [SerializeField]
        private TextMeshProUGUI _nextRewardTimeLabel;
        [SerializeField]
        private string _nextRewardTimeFormat;
        [SerializeField]
        private GameObject _reminderBlock;
        [SerializeField]
        private GameObject _nextChestTimeBlock;
        [SerializeField]
        private ButtonComponent _reminderYes;
        [SerializeField]
        private ButtonComponent _reminderNo;

        [SerializeField]
        private Animator _chestAnimator;
        [SerializeField]
        private ButtonComponent _watchAdButton;
        [SerializeField]
        private RectTransform _rewardsSpawnRect;
        [SerializeField]
        private BackButtonHandler _backButtonHandler;

        /// <summary>
        /// Set only by ShowReminderBlock. It makes the next reminder dismissal open the start menu,
        /// then clears itself so this happens once.
        /// </summary>
        private bool _openStartMenu;

        /// <summary>
        /// Handle of the delayed reward reveal started in OpenChest, kept so OnDisable can stop it
        /// if the window closes before the delay elapses.
        /// </summary>
        private IEnumerator _coinsSpawnCoroutinePointer;

        /// <summary>
        /// Used both when requesting the rewarded ad and when filtering AdFinished, so the doubled
        /// reward only shows while the two uses share this one value.
        /// </summary>
        private string ExpectedAdTag
        {
            get
            {
                return "DoubleKingsChestGold";
            }
        }
        protected override void Awake()
        {
            base.Awake();
            // The back button is blocked from Show until the rewards appear, so this close path
            // only takes effect after that.
            _backButtonHandler.CloseMethod = () => Hide();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _reminderYes.Click += ReminderButtonOnClick;
            _reminderNo.Click += ReminderButtonOnClick;

            _watchAdButton.Click += WatchAdButtonOnClick;
            AdManager.AdFinished += AdManagerOnAdFinished;
        }

        void Update()
        {
            if (_nextChestTimeBlock.activeSelf)
            {
                // Time left until the next gift, measured with UnbiasedTime. For example, 1 h 5
                // min 30 s left passes 1, 5 and 30 to _nextRewardTimeFormat.
                var timeDif = GameData.NextGiftTime.Value - UnbiasedTime.Instance.Now();
                if (timeDif.TotalSeconds > 0)
                {
                    _nextRewardTimeLabel.text = string.Format(_nextRewardTimeFormat, timeDif.Hours, timeDif.Minutes,
                        timeDif.Seconds);
                }
                else
                {
                    // Once the gift time is reached, this acts as a No answer: it hides the window
                    // and, if pending, opens the start menu.
                    ReminderButtonOnClick(_reminderNo);
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _reminderYes.Click -= ReminderButtonOnClick;
            _reminderNo.Click -= ReminderButtonOnClick;
            _watchAdButton.Click -= WatchAdButtonOnClick;
            AdManager.AdFinished -= AdManagerOnAdFinished;
            CoroutinesHolder.Stop(ref _coinsSpawnCoroutinePointer);
        }
        public override void Show()
        {
            // Stays blocked until the delayed reveal in OpenChest clears it, so the chest sequence
            // cannot be closed with back midway.
            _backButtonHandler.IsBlocked = true;
            base.Show();
            _chestAnimator.gameObject.SetActive(true);
            _nextChestTimeBlock.SetActive(false);
            _reminderBlock.SetActive(false);

            _title.SetLocalizationKey(_chestClosedTitle);
            _title.gameObject.SetActive(true);

            // OpenChest runs only after the chest animator's newly started animation completes.
            MonoSingleton<CoroutinesHolder>.Instance.AfterNewAnimationComplete(_chestAnimator, () => OpenChest());
        }

        private void ReminderButtonOnClick(ButtonComponent buttonComponent)
        {
            if (buttonComponent == _reminderYes)
            {
                MonoSingleton<PushNotifications>.Instance.AskForPermissions();
                GameSettings.DontAskForNotification = true;
                MonoSingleton<PushNotifications>.Instance.ScheduleNotifications();
            }

            Hide();

            if (_openStartMenu)
            {
                _openStartMenu = false;
                MonoSingleton<GameController>.Instance.UIController.ShowStartMenu();
            }
        }

        private void OpenChest()
        {
            // The reminder is offered only when KingChestsAmount is above zero, notifications are
            // off and DontAskForNotification has not been set by a Yes answer.
            bool showReminderBlock = GameSettings.KingChestsAmount > 0 && !MonoSingleton<PushNotifications>.Instance.AreNotificationsEnabled && !GameSettings.DontAskForNotification;
            // The ad button appears only if a rewarded video is ready and the tutorial stage is
            // not KingsShopComplete.
            _watchAdButton.gameObject.SetActive(MonoSingleton<AdManager>.Instance.IsRewardedVideoAdReady && !(GameData.TutorialStage == TutorialStage.KingsShopComplete));
            
            foreach (var reward in Rewards)
            {
                reward.RecalculateResourceAmount();
                // While KingChestsAmount is 0 or 1, the recalculated coin amount is replaced by
                // the fixed KingsChestStartCoinsReward. Other resource types keep their
                // recalculated amounts.
                if (GameSettings.KingChestsAmount < 2)
                {
                    switch (reward.ResourceType)
                    {
                        case ResourceType.Coins:
                            reward.ResourceAmount = GameSettings.KingsChestStartCoinsReward;
                            break;
                    }
                }
            }

            CoroutinesHolder.AfterRealSeconds(ref _coinsSpawnCoroutinePointer, _rewardsSpawnDelay,
            () =>
            {
                // Close stays hidden whenever the reminder will show, so the player leaves through
                // Yes or No instead.
                CloseButton.gameObject.SetActive(!showReminderBlock);
                DisplayReward(Rewards, _rewardsSpawnRect);
                _title.SetLocalizationKey(_chestOpenTitle);
                _backButtonHandler.IsBlocked = false;
            });
            // Analytics events are sent only when KingChestsAmount is 0 or 1.
            if (GameSettings.KingChestsAmount == 0)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FirstKingsChest");
            }
            else if (GameSettings.KingChestsAmount == 1)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SecondKingsChest");
            }

            MonoSingleton<GameController>.Instance.ScheduleGift();
            _chestAnimator.Play("Open");
            MonoSingleton<CoroutinesHolder>.Instance.AfterNewAnimationComplete(_chestAnimator, () =>
            {
                // The countdown and reminder wait for the Open animation to finish, independently
                // of the reward spawn delay.
                _nextChestTimeBlock.SetActive(true);
                _reminderBlock.SetActive(showReminderBlock);
            });
        }

        public void ShowReminderBlock()
        {
            // Calls the base Show directly, skipping this class's chest intro and OpenChest, so no
            // rewards are displayed.
            base.Show();
            _openStartMenu = true;
            _chestAnimator.gameObject.SetActive(false);
            _watchAdButton.gameObject.SetActive(false);
            _nextChestTimeBlock.SetActive(true);
            _reminderBlock.SetActive(true);
            _title.gameObject.SetActive(false);
        }

        private void WatchAdButtonOnClick(ButtonComponent buttonComponent)
        {
            MonoSingleton<AdManager>.Instance.ShowRewardedAd(ExpectedAdTag, result =>
            {
                if (result)
                {
                    // Only hides the button after a successful ad. The doubled rewards arrive
                    // through AdManagerOnAdFinished, not through this callback.
                    _watchAdButton.Hide(true);
                }
            });
        }

        private void AdManagerOnAdFinished(string adTag)
        {
            if (adTag == ExpectedAdTag)
            {
                // Passing true keeps the current label values, so arriving elements add on top;
                // for example, 100 coins shown becomes 200.
                DisplayReward(Rewards, _rewardsSpawnRect, true);
            }
        }

        protected override void OnCloseClick(ButtonComponent buttonComponent)
        {
            base.OnCloseClick(buttonComponent);
            // After the base close handling, an interstitial ad plays only if AdManager reports
            // one ready.
            if (MonoSingleton<AdManager>.Instance.IsIntrusiveInterstitialAdReady)
            {
                MonoSingleton<AdManager>.Instance.ShowInterstitialAd();
            }
        }
    }
}
