/*
 * A window that lets the player unlock a chest in parallel by watching a rewarded ad or paying
 * crowns, and raises ParallelUnlockBecameAvailable when either path succeeds. OnEnable refreshes
 * the ad button and price and subscribes the handlers, and OnDisable removes them, so reopening
 * the window never stacks duplicate subscriptions.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.LockedChests {
    public sealed class ParallelChestUnlockWindow : Window {
        [SerializeField] private ButtonComponent _watchAdButton;
        [SerializeField] private ButtonComponent _payCrowns;
        
        [SerializeField] private TextMeshProUGUI _priceLabel;

        [SerializeField] private BackButtonHandler _backButtonHandler;

        public event Action ParallelUnlockBecameAvailable;

        protected override void Awake() {
            base.Awake();
            // Closing through the back button uses Hide(false), unlike the success paths, which
            // call Hide(true).
            _backButtonHandler.CloseMethod = () => Hide(false);
        }

        private void OnEnable() {
            // Ad readiness is only checked when the window opens; it is not updated while the
            // window stays visible.
            if (AdManager.Instance.IsRewardedVideoAdReady) {
                _watchAdButton.Show();
            }
            else {
                _watchAdButton.Hide(true);
            }

            _priceLabel.text = GameSettings.ParallelChestUnlockPrice.ToString();

            _watchAdButton.Click += WatchAdButtonOnClick;
            _payCrowns.Click += PayCrownsOnClick;
            AdManager.AdFinished+=AdManagerOnAdFinished;
        }

        private void OnDisable() {
            _watchAdButton.Click -= WatchAdButtonOnClick;
            _payCrowns.Click -= PayCrownsOnClick;
            AdManager.AdFinished-=AdManagerOnAdFinished;
        }

        private void WatchAdButtonOnClick(ButtonComponent buttonComponent) {
            // The tag must match the one checked in AdManagerOnAdFinished. The unlock itself is
            // granted there, and this callback only hides the button.
            AdManager.Instance.ShowRewardedAd("ParallelLockedChestUnlock",
                result => {
                    if (result) {
                        buttonComponent.Hide(true);
                    }
                });
        }

        private void PayCrownsOnClick(ButtonComponent buttonComponent) {
            // With a price of 10 and 7 crowns, the shortage screen appears and nothing is spent.
            // With 10 crowns, the balance drops to 0 and the unlock is raised.
            if (GameSettings.ParallelChestUnlockPrice > GameData.Resources.Crowns.Value) {
                NotEnoughCrownsScreen.Instance.Appear(ResourceType.Crowns);
                return;
            }

            GameData.Resources.Crowns.Value -= GameSettings.ParallelChestUnlockPrice;
            Hide(true);
            ParallelUnlockBecameAvailable.SafeInvoke();
        }

        /// <summary>
        /// AdFinished is a static event, so the tag filter keeps ads shown elsewhere from granting
        /// this unlock.
        /// </summary>
        private void AdManagerOnAdFinished(string adTag) {
            if (adTag == "ParallelLockedChestUnlock") {
                ParallelUnlockBecameAvailable.SafeInvoke();
                Hide(true);
            }
        }
    }
}
