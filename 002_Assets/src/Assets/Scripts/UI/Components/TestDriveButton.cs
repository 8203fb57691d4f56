/*
 * Rewarded-ad button offering a test drive of one character. SetData looks up the character in
 * GameSettings, shows its preview sprite and stores the character id and ad tag. A click disables
 * the button and requests a rewarded ad under that tag. The test drive starts from the global
 * AdFinished event, not from the ad callback, and only for a matching tag. After it starts, the
 * next allowed test drive time is pushed forward.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components
{
    public class TestDriveButton : ButtonComponent
    {
        #region Fields

        [SerializeField]
        private Image _skinIcon;

        private string _characterId;
        private string _adTag;

        #endregion

        #region Unity messages

        protected override void Awake()
        {
            base.Awake();

            Click += OnClick;
            // Subscribing in Awake and removing in OnDestroy keeps the handler attached while the
            // object is inactive, for example after Hide(true) in the ad callback.
            AdManager.AdFinished += AdManagerOnAdFinished;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Click -= OnClick;
            AdManager.AdFinished -= AdManagerOnAdFinished;
        }

        private void OnEnable()
        {
            // Re-enabling restores interactivity, since OnClick turns it off and only the ad
            // callback turns it back on.
            IsInteractable = true;
        }

        #endregion

        #region Private methods

        private void AdManagerOnAdFinished(string adTag)
        {
            // Every instance receives every AdFinished event, so the tag filter lets only the
            // button that requested this ad react.
            if (adTag != _adTag) return;

            GameController.Instance.StartTestDrive(_characterId);

            // The cooldown is counted from UnbiasedTime; with an offset of 600, the next test
            // drive is allowed ten minutes after the ad finishes.
            GameSettings.NextTestDriveTime = UnbiasedTime.Instance.Now().AddSeconds(GameSettings.NormalTestDriveTimeOffset);
        }

        private void OnClick(ButtonComponent buttonComponent)
        {
            IsInteractable = false;

            // The callback re-enables the button in both outcomes, and only a true result hides it
            // immediately.
            AdManager.Instance.ShowRewardedAd(_adTag, flag =>
            {
                IsInteractable = true;
                if (flag) Hide(true);
            });
        }

        #endregion

        #region Public methods

        public void SetData(string characterId, string adTag)
        {
            var characterController = GameSettings.CharactersList.Find(c => c.Id == characterId);

            // On a missing id the method returns before activating the object and keeps the
            // previous id and tag.
            if (characterController == null)
            {
                Debug.LogError("TestDriveButton: unable to find character with character id: " + characterId);
                return;
            }

            gameObject.SetActive(true);
            _skinIcon.sprite = characterController.PreviewSprite;
            _skinIcon.SetNativeSize();
            _characterId = characterId;
            _adTag = adTag;
        }

        #endregion

    }
}
