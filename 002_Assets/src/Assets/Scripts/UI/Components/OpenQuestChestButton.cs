/*
 * A chest button with two states. In the default state a click plays the chest opening animation.
 * In the ad state a click asks for a rewarded ad tagged "DoubleQuestReward". That ad's success
 * callback hides the button, and a separate AdFinished subscription plays the animation when an ad
 * with the same tag finishes. _isDefaultState records which state is on, and Show and ShowState
 * are the only places that set it.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services.Ads;

using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public class OpenQuestChestButton : ButtonComponent
    {
        [SerializeField]
        private GameObject _adIcon;

        [SerializeField]
        private GameObject _openText;

        [SerializeField]
        private Animator _chestAnimator;

        /// <summary>
        /// When true, a click opens the chest directly. When false, the click goes through a
        /// rewarded ad first.
        /// </summary>
        private bool _isDefaultState;

        #region MONOBEHAVIOUR

        protected override void Awake()
        {
            base.Awake();

            Click += OnClick;
            AdManager.AdFinished += AdManagerOnAdFinished;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            Click -= OnClick;
            AdManager.AdFinished -= AdManagerOnAdFinished;
        }

        #endregion
        #region IMPLEMENTATION

        /// <summary>
        /// Show always resets to the default state, with the open text visible and the ad icon
        /// hidden.
        /// </summary>
        public override void Show()
        {
            base.Show();

            _adIcon.SetActive(false);
            _openText.SetActive(true);

            _isDefaultState = true;
        }

        /// <summary>
        /// Passing true goes through Show, which also makes the button visible. Passing false only
        /// swaps the icon and text and does not change visibility.
        /// </summary>
        public void ShowState(bool isDefaultState)
        {
            if (isDefaultState)
            {
                Show();
            }
            else
            {
                _adIcon.SetActive(true);
                _openText.SetActive(false);
            }

            _isDefaultState = isDefaultState;
        }

        private void OnClick(ButtonComponent buttonComponent)
        {
            if (_isDefaultState)
            {
                _chestAnimator.Play("ChestOpening");
            }
            else
            {
                // The callback only hides the button on success. The chest animation is started by
                // AdManagerOnAdFinished.
                MonoSingleton<AdManager>.Instance.ShowRewardedAd("DoubleQuestReward", result =>
                {
                    if (result)
                    {
                        Hide(true);
                    }
                });
            }
        }

        private void AdManagerOnAdFinished(string adTag)
        {
            // The tag must match the one passed to ShowRewardedAd, so ads finished for other tags
            // are ignored.
            if (adTag == "DoubleQuestReward")
            {
                _chestAnimator.Play("ChestOpening");
            }
        }
        #endregion
    }
}
