/*
 * Confirmation dialog for buying a follower, with an optional rewarded-ad test drive. Setting
 * Description stores the follower entry and shows its price. On enable, the test drive button is
 * shown only when the follower cooldown has passed, no follower test drive is counting, and an ad
 * is ready. Button and ad handlers are attached only while the dialog is enabled. The main button
 * deactivates the dialog and calls the callback with true. A finished ad tagged TestDrive plus the
 * follower key starts the test drive and closes both windows.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Windows;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Followers
{
    public class BuyFollowerConfirmationDialog : DialogWindow
    {
        [SerializeField]
        private ButtonComponent _testDriveButton;

        [SerializeField]
        private ButtonComponent _mainButton;

        [SerializeField]
        private TextMeshProUGUI _priceLabel;

        private FollowersData.DictionaryElement _description;

        public FollowersData.DictionaryElement Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                // The setter reads Value.Price at once, so the price label always matches the last
                // assigned entry.
                _priceLabel.text = _description.Value.Price.ToString();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // A nonzero FollowersTestDriveCounter, which AdManagerOnAdFinished sets when a test
            // drive starts, keeps the button hidden.
            if (GameData.Followers.NextTestDriveTime < UnbiasedTime.Instance.Now() &&
                GameController.Instance.FollowersTestDriveCounter == 0 && AdManager.Instance.IsRewardedVideoAdReady)
            {
                _testDriveButton.Show();
            }
            else
            {
                _testDriveButton.Hide(false);
            }

            _testDriveButton.Click += TestDriveButtonOnClick;
            _mainButton.Click += MainButtonOnClick;

            AdManager.AdFinished += AdManagerOnAdFinished;

            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Warning);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _mainButton.Click -= MainButtonOnClick;
            _testDriveButton.Click -= TestDriveButtonOnClick;

            AdManager.AdFinished -= AdManagerOnAdFinished;
        }

        private void AdManagerOnAdFinished(string adTag)
        {
            // The tag includes the follower key, so this dialog reacts only to the ad requested
            // for its own follower.
            if (adTag == "TestDrive" + Description.Key)
            {
                GameData.Followers.NextTestDriveTime = UnbiasedTime.Instance.Now().AddSeconds(GameSettings.FollowersTestDriveTimeOffset);
                _testDriveButton.Hide(false);

                GameData.Followers.TestDriveFollowerType = Description.Key;
                GameData.Followers.SelectedFollowerType.Value = Description.Key;

                GameController.Instance.FollowersTestDriveCounter = GameSettings.FollowersTestDriveCount;
                // The cooldown, test drive type, selection and counter are all set before
                // ResetFollowers, so the reset works with the test-driven follower.
                FollowersManager.Instance.ResetFollowers();

                GameController.Instance.UIController.FollowersWindow.Hide(true);
                Close();
            }
        }

        private void TestDriveButtonOnClick(ButtonComponent buttonComponent)
        {
            _testDriveButton.IsInteractable = false;

            AdManager.Instance.ShowRewardedAd("TestDrive" + Description.Key, flag =>
            {
                _testDriveButton.IsInteractable = true;
                // The callback re-enables the button in both outcomes; on success it hides at
                // once, while the reward is applied in AdManagerOnAdFinished.
                if(flag) _testDriveButton.Hide(true);
            });
        }

        private void MainButtonOnClick(ButtonComponent buttonComponent)
        {
            // Deactivating first runs OnDisable, which removes all handlers before the callback
            // runs.
            gameObject.SetActive(false);
            Callback.SafeInvoke(true);
        }
    }
}
