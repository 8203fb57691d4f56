/*
 * Shows one follower entry in the followers list: its icon, localized name, available or locked
 * background, a buy button with its price, and a selection toggle. The entry is filled by
 * assigning FollowerData. From OnEnable on, it keeps the toggle and
 * GameData.Followers.SelectedFollowerType in step in both directions. Buying goes through the
 * confirmation dialog, spends stars, marks the follower as saved and redraws the entry.
 */
namespace Assets.Scripts.UI.Followers
{
    using Assets.Scripts.Extentions;
    using Assets.Scripts.Player.Followers;
    using Assets.Scripts.Services;
    using Assets.Scripts.UI.Components;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class FollowersWindowItem : MonoBehaviour
    {
        [SerializeField]
        private Image _icon;

        [SerializeField]
        private TextLocalizator _nameLabel;

        [SerializeField]
        private GameObject _availableBackground;

        [SerializeField]
        private GameObject _unavailableBackground;

        [SerializeField]
        private ToggleComponent _selectionToggle;

        [SerializeField]
        private ButtonComponent _buyButton;

        [SerializeField]
        private TextMeshProUGUI _buyPriceLabel;

        private FollowersData.DictionaryElement _followerData;

        public FollowersData.DictionaryElement FollowerData
        {
            get
            {
                return this._followerData;
            }

            // Assigning null keeps the old icon and name on screen. Backgrounds and the buy button
            // are not refreshed here but in UpdateState, which runs from OnEnable and the
            // handlers.
            set
            {
                this._followerData = value;

                if (this._followerData == null)
                {
                    return;
                }

                this._icon.sprite = this._followerData.Value.Icon;
                this._nameLabel.SetLocalizationKey(this._followerData.Value.Name);
            }
        }

        /// <summary>
        /// Data must be assigned before the object is enabled; with null data no events are hooked
        /// until the next enable. The last call pushes the current selection into the toggle at
        /// once.
        /// </summary>
        private void OnEnable()
        {
            if (this.FollowerData == null)
            {
                return;
            }

            this.UpdateState();

            this._selectionToggle.State.Changed += this.SelectionToggleStateOnChanged;
            this._buyButton.Click += this.BuyButtonOnClick;
            GameData.Followers.SelectedFollowerType.Changed += this.SelectedFollowerOnChanged;

            this.SelectedFollowerOnChanged(GameData.Followers.SelectedFollowerType);
        }

        private void OnDisable()
        {
            this._buyButton.Click -= this.BuyButtonOnClick;
            GameData.Followers.SelectedFollowerType.Changed -= this.SelectedFollowerOnChanged;
            this._selectionToggle.State.Changed -= this.SelectionToggleStateOnChanged;
        }

        private void UpdateState()
        {
            var isAvailable = GameData.Followers.GetIsFollowerAvailable(this.FollowerData.Key);

            this._availableBackground.SetActive(isAvailable);
            this._unavailableBackground.SetActive(!isAvailable);
            // The buy button is shown only for a locked follower with a positive price, so a
            // locked follower priced 0 shows no button, though the label below is still written.
            this._buyButton.gameObject.SetActive(!isAvailable && this.FollowerData.Value.Price > 0);
            this._buyPriceLabel.text = this.FollowerData.Value.Price.ToString();
        }

        private void BuyButtonOnClick(ButtonComponent buttonComponent)
        {
            GameController.Instance.UIController.BuyFollowerConfirmationDialog.Description = this.FollowerData;
            GameController.Instance.UIController.BuyFollowerConfirmationDialog.Display(result =>
            {
                if (!result)
                {
                    return;
                }

                // The check is strict, so an exact balance is enough: price 50 with 50 stars buys
                // and leaves 0, while 30 stars opens the not-enough screen and spends nothing.
                if (this.FollowerData.Value.Price > GameData.Resources.Stars.Value)
                {
                    NotEnoughCrownsScreen.Instance.Appear(ResourceType.Stars);
                    return;
                }

                // Buying ends any test drive before stars are spent and the follower is saved, and
                // ResetFollowers runs last so it sees the new saved state.
                GameData.Followers.TestDriveFollowerType = null;
                GameController.Instance.FollowersTestDriveCounter = 0;
                GameData.Resources.Stars.Value -= this.FollowerData.Value.Price;
                GameData.Followers.SetWasFollowerSaved(this.FollowerData.Key, true);

                this.UpdateState();

                FollowersManager.Instance.ResetFollowers();
            });
        }

        private void SelectedFollowerOnChanged(FollowerType? followerType)
        {
            if (this.FollowerData != null)
            {
                // The handler is detached while the toggle is set from code, so this sync does not
                // fire SelectionToggleStateOnChanged, which would write the value back and clear a
                // test drive.
                this._selectionToggle.State.Changed -= this.SelectionToggleStateOnChanged;

                this.UpdateState();

                this._selectionToggle.State.Value = followerType.HasValue && this.FollowerData.Key == followerType.Value;

                this._selectionToggle.State.Changed += this.SelectionToggleStateOnChanged;
            }
        }

        private void SelectionToggleStateOnChanged(bool flag)
        {
            // Any change of the toggle ends a test drive, even before the null-data check.
            if (GameData.Followers.TestDriveFollowerType.HasValue)
            {
                GameData.Followers.TestDriveFollowerType = null;
            }

            if (this.FollowerData == null)
            {
                return;
            }

            // Switching the toggle off clears the selection to null rather than choosing another
            // follower.
            GameData.Followers.SelectedFollowerType.Value = flag ? this.FollowerData.Key : (FollowerType?)null;
        }
    }
}
