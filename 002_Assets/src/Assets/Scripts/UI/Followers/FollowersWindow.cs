/*
 * Window listing every follower from the FollowersData resource asset. Initialize instantiates one
 * item per entry under _content. Awake wires the back-button handler to an animated Hide.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.UI.Components;
using UnityEngine;

namespace Assets.Scripts.UI.Followers
{
    public class FollowersWindow : Window
    {
        #region Fields

        [SerializeField]
        private RectTransform _content;

        [SerializeField]
        private FollowersWindowItem _item;

        [SerializeField]
        private BackButtonHandler _backButtonHandler;

        #endregion

        #region Public methods

        public void Initialize()
        {
            // Nothing clears _content, so each further call to Initialize adds another full set of
            // items.
            foreach (var followersDescription in SingletonResourcesAsset<FollowersData>.Instance)
            {
                var followerItem = Instantiate(_item);
                // The item ends up active only after its FollowerData, parent and name are set, so
                // code that runs when it is enabled sees its data.
                followerItem.gameObject.SetActive(false);
                followerItem.FollowerData = followersDescription;
                followerItem.transform.SetParent(_content, false);
                followerItem.name = followersDescription.Value.Name + "Item";
                followerItem.gameObject.SetActive(true);
            }
        }

        #endregion

        #region Unity messages

        protected override void Awake()
        {
            base.Awake();

            _backButtonHandler.CloseMethod = () => Hide(false);
        }

        #endregion
    }
}
