/*
 * Shows an ad-gated "try" button for a premium pack's helmet and starts a test drive with that
 * helmet when the matching rewarded ad finishes. PremiumPack assigns Description before this
 * component is enabled. OnEnable decides whether the button is visible and subscribes only when no
 * cooldown is running, and OnDisable hides the button and unsubscribes. The ad tag is "TestDrive"
 * followed by the product id, so each pack reacts only to its own ad.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.PremiumPacks;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;

using UnityEngine;

namespace Assets.Scripts.UI.Components.PremiumPacks
{
    public class TestDriveComponent : MonoBehaviour
    {
        [SerializeField]
        private ButtonComponent _tryButton;

        public PremiumPackDescription Description { get; set; }

        #region MONOBEHAVIOUR
        private void OnEnable()
        {
            // A missing description is logged and nothing is subscribed. The button keeps whatever
            // state OnDisable last left it in.
            if (Description == null)
            {
                Debug.LogError("Premium pack description not set for test drive component on " + name);
                return;
            }

            // While the next allowed test drive time is still in the future, this method returns
            // without subscribing, so clicks on the button are not handled.
            if (GameData.PremiumPacks.GetNextTestDriveDateTime(Description.ProductId) > UnbiasedTime.Instance.Now())
            {
                return;
            }

            // The button is hidden when the pack has no helmet, when that helmet is already being
            // test driven, or when no rewarded ad is ready.
            if (string.IsNullOrEmpty(Description.HelmetId) || GameData.Characters.TestDriveCharacterId == Description.HelmetId
                || MonoSingleton<AdManager>.Instance.IsRewardedVideoAdReady == false)
            {
                _tryButton.Hide(true);
            }
            else
            {
                _tryButton.Show();
            }

            _tryButton.Click += TryButtonOnClick;
            AdManager.AdFinished += AdManagerOnAdFinished;
        }

        private void OnDisable()
        {
            // OnDisable unsubscribes even when OnEnable returned early. Removing a handler that
            // was never added does nothing in C#.
            _tryButton.Hide(true);
            _tryButton.Click -= TryButtonOnClick;
            AdManager.AdFinished -= AdManagerOnAdFinished;
        }
        #endregion

        #region IMPLEMENTATION

        private void AdManagerOnAdFinished(string adTag)
        {
            // The tag is built the same way as in TryButtonOnClick. For example, product id
            // "pack_a" gives "TestDrivepack_a".
            if(adTag == "TestDrive" + Description.ProductId)
            {
                // Any running test drive is stopped before the new one starts.
                if(GameData.Characters.IsTestDriveActive)
                {
                    MonoSingleton<GameController>.Instance.StopTestDrive();
                }

                MonoSingleton<GameController>.Instance.StartTestDrive(Description.HelmetId);
                // The next test drive for this product is allowed TestDriveTimeOffset seconds
                // after now.
                GameData.PremiumPacks.SetNextTestDriveDateTime(Description.ProductId, UnbiasedTime.Instance.Now().AddSeconds(Description.TestDriveTimeOffset));

                MonoSingleton<GameController>.Instance.UIController.TempOfferWindow.Hide(true);
                MonoSingleton<GameController>.Instance.UIController.SummerPackWindow.Hide(true);
            }
        }

        private void TryButtonOnClick(ButtonComponent buttonComponent)
        {
            // The button is disabled until the ad callback returns, which prevents repeated
            // requests, and is hidden only when the ad succeeded.
            _tryButton.IsInteractable = false;
            MonoSingleton<AdManager>.Instance.ShowRewardedAd("TestDrive" + Description.ProductId, flag =>
            {
                _tryButton.IsInteractable = true;
                if(flag)
                {
                    _tryButton.Hide(true);
                }
            });
        }
        #endregion
    }
}
