/*
 * A quest reward window with two chests. The left chest is always shown; the right one appears
 * only when a rewarded video is ready and the tutorial stage is not QuestsInProgress. After a
 * delay both open buttons appear. The first click removes both click handlers, records the chosen
 * side, shows the rewards at that side after a delay and runs the callback passed to Show(Action)
 * once. When an ad tagged DoubleQuestReward finishes, Rewards is shown again at the other chest.
 * Closing may also show an interstitial ad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI.Components;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
    public sealed class DailyQuestRewardWindow : RewardWindow
    {
        [SerializeField] private List<RewardInformation> _tutorialRewards;
        [SerializeField] private float _openButtonsDelay;
        [SerializeField] private float _closeButtonDelay;
        [SerializeField] private float _rewardsSpawnDelay;        
        [SerializeField] private OpenQuestChestButton _openQuestChestButtonLeft = null;
        [SerializeField] private OpenQuestChestButton _openQuestChestButtonRight = null;
        [SerializeField] private GameObject _leftChestBlock = null;
        [SerializeField] private GameObject _rightChestBlock = null;
        [SerializeField] private RectTransform _leftRewardSpawnRect = null;
        [SerializeField] private RectTransform _rightRewardSpawnRect = null;
        [SerializeField] private BackButtonHandler _backButtonHandler = null;

        private IEnumerator _chestCoroutinePointer = null;
        private IEnumerator _closeButtonCoroutinePointer = null;


        /// <summary>
        /// Tag that AdManagerOnAdFinished matches before showing the second reward.
        /// </summary>
        private const string ExpectedAdTag = "DoubleQuestReward";

        /// <summary>
        /// Stored by Show(Action) and run once, on the first chest click.
        /// </summary>
        private Action _callback = null;
        /// <summary>
        /// Set on the first chest click. The doubled reward is placed at the opposite side, so the
        /// default true places it on the right.
        /// </summary>
        private bool _isUserOpenedLeftChest = true;


        #region MonobehaviourMethods

        protected override void Awake()
        {
            base.Awake();

            _backButtonHandler.CloseMethod = () => Hide(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _leftChestBlock.SetActive(true);
            // Showing the right chest depends on ad availability and the tutorial stage.
            _rightChestBlock.SetActive(MonoSingleton<AdManager>.Instance.IsRewardedVideoAdReady && GameData.TutorialStage != TutorialStage.QuestsInProgress);           

            // Both open buttons start hidden and appear together when the delay coroutine fires.
            _openQuestChestButtonLeft.Hide(true);
            _openQuestChestButtonRight.Hide(true);

            CoroutinesHolder.AfterSeconds(ref _chestCoroutinePointer, _openButtonsDelay, () =>
            {
                _openQuestChestButtonLeft.ShowState(true);
                _openQuestChestButtonRight.ShowState(true);
            });

            // Handlers are added on each enable and removed on the first click and again in
            // OnDisable.
            _openQuestChestButtonLeft.Click += OpenQuestChestButtonOnClick;
            _openQuestChestButtonRight.Click += OpenQuestChestButtonOnClick;
            AdManager.AdFinished += AdManagerOnAdFinished;

           
            _backButtonHandler.IsBlocked = !CloseButton.gameObject.activeSelf;

            CoroutinesHolder.AfterSeconds(ref _closeButtonCoroutinePointer, _closeButtonDelay, () =>
            {
                CloseButton.Show();
                _backButtonHandler.IsBlocked = false;
            });
        }

        private void OpenQuestChestButtonOnClick(ButtonComponent buttonComponent)
        {
            // Removing both handlers first means that only the first click opens a chest.
            _openQuestChestButtonLeft.Click -= OpenQuestChestButtonOnClick;
            _openQuestChestButtonRight.Click -= OpenQuestChestButtonOnClick;

            // Reference comparison: any button other than the left one counts as the right chest.
            _isUserOpenedLeftChest = buttonComponent == _openQuestChestButtonLeft;

            buttonComponent.Hide(false);

            // During the QuestsInProgress tutorial stage the fixed tutorial rewards replace
            // Rewards.
            var rewards = GameData.TutorialStage == TutorialStage.QuestsInProgress ? _tutorialRewards : Rewards;
            foreach (var rewardInformation in rewards)
                rewardInformation.RecalculateResourceAmount();

            if (_isUserOpenedLeftChest)
            {
                _openQuestChestButtonRight.ShowState(false);

                // This delay uses the shared coroutine holder rather than a stored pointer, so
                // OnDisable does not cancel it.
                MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_rewardsSpawnDelay, () => DisplayReward(rewards, _leftRewardSpawnRect));
            }
            else
            {
                _openQuestChestButtonLeft.ShowState(false);
                MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_rewardsSpawnDelay, () => DisplayReward(rewards, _rightRewardSpawnRect));
            }

            _callback.SafeInvoke();
            // Cleared after the call so the callback cannot run a second time.
            _callback = null;
        }

        /// <summary>
        /// Stores the callback before the base Show, so it is set before this window's OnEnable
        /// setup runs.
        /// </summary>
        public void Show(Action callback)
        {
            _callback = callback;
            Show();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            CoroutinesHolder.Stop(ref _chestCoroutinePointer);
            CoroutinesHolder.Stop(ref _closeButtonCoroutinePointer);

            _openQuestChestButtonLeft.Click -= OpenQuestChestButtonOnClick;
            _openQuestChestButtonRight.Click -= OpenQuestChestButtonOnClick;
            // Removing the AdFinished handler here stops the doubled reward from appearing after
            // the window is closed.
            AdManager.AdFinished -= AdManagerOnAdFinished;
        }
        #endregion
        #region EventHandlers

        private void AdManagerOnAdFinished(string adTag)
        {
            if (adTag == ExpectedAdTag)
            {
                MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_rewardsSpawnDelay, () =>
                {
                    foreach (var rewardInformation in Rewards)
                        rewardInformation.RecalculateResourceAmount();

                    // Shown at the chest the user did not pick, with the extra flag set to true.
                    DisplayReward(Rewards, _isUserOpenedLeftChest ? _rightRewardSpawnRect : _leftRewardSpawnRect, true);
                });
            }
        }

        /// <summary>
        /// After the base close logic runs, an interstitial is shown if one of the intrusive kind
        /// is ready.
        /// </summary>
        protected override void OnCloseClick(ButtonComponent buttonComponent)
        {
            base.OnCloseClick(buttonComponent);

            if (MonoSingleton<AdManager>.Instance.IsIntrusiveInterstitialAdReady)
                MonoSingleton<AdManager>.Instance.ShowInterstitialAd();            
        }
        #endregion
    }
}
