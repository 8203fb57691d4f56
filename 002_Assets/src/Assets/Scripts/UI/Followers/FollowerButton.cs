/*
 * Button that shows the selected follower's icon and opens the followers window when clicked.
 * While enabled, it listens to GameData.Followers.SelectedFollowerType and refreshes once on
 * enable. A null selection, or one with no matching entry in FollowersData, shows the placeholder
 * icon instead.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Followers
{
    public class FollowerButton : ButtonComponent
    {
        #region Fields

        [SerializeField]
        private Image _icon;

        [SerializeField]
        private Image _noFollowerIcon;

        #endregion

        private void OnEnable()
        {
            Click += ButtonOnClick;
            GameData.Followers.SelectedFollowerType.Changed += SelectedFollowerOnChanged;

            // Refreshing on enable makes the icon correct even if the selection changed while the
            // button was disabled and not listening.
            SelectedFollowerOnChanged(GameData.Followers.SelectedFollowerType);
        }

        private void OnDisable()
        {
            Click -= ButtonOnClick;
            GameData.Followers.SelectedFollowerType.Changed -= SelectedFollowerOnChanged;
        }

        private void SelectedFollowerOnChanged(FollowerType? followerType)
        {
            // The entry is found by comparing keys, and no match gives null, which selects the
            // placeholder branch.
            var description = followerType.HasValue
                ? FollowersData.GetElement(e => e.Key == followerType.Value)
                : null;

            if (description == null)
            {
                _noFollowerIcon.gameObject.SetActive(true);
                _icon.gameObject.SetActive(false);
            }
            else
            {
                _noFollowerIcon.gameObject.SetActive(false);
                _icon.gameObject.SetActive(true);
                _icon.sprite = description.Value.IconButton;
            }
        }

        private void ButtonOnClick(ButtonComponent buttonComponent)
        {
            // Window.Show reactivates the window and cancels any hide that is still animating.
            GameController.Instance.UIController.FollowersWindow.Show();
        }
    }
}
