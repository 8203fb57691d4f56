/*
 * Shows the follow buttons that fit the current interface language and sends each button's click
 * to SocialNetworksManager. Awake wires the three button listeners and subscribes to language
 * changes, and OnDestroy undoes all four in the same order. OnEnable reapplies the current
 * language, so the buttons are right on every display and not only after a later change.
 * LanguageOnChanged is the one place that decides which buttons are active.
 */
using Assets.Scripts.Localization;
using Assets.Scripts.Services.SocialNetworking;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components
{
    public sealed class FollowUsComponent : DisplayableComponent
    {
        [SerializeField]
        private Button _facebookButton;

        [SerializeField]
        private Button _vkButton;

        [SerializeField]
        private Button _weiboButton;

        #region MONOBEHAVIOUR

        private void Awake()
        {
            // These listeners stay attached for the component's whole lifetime, because they are
            // removed only in OnDestroy and not on disable.
            _facebookButton.onClick.AddListener(OnFacebookButtonClick);
            _vkButton.onClick.AddListener(OnVkButtonClick);
            _weiboButton.onClick.AddListener(OnWeiboButtonClick);
            // The subscription is made in Awake, so language changes are handled even while the
            // object is inactive.
            LocalizationText.Language.Changed += LanguageOnChanged;
        }

        private void OnEnable()
        {
            LanguageOnChanged(LocalizationText.Language.Value);
        }

        private void OnDestroy()
        {
            _facebookButton.onClick.RemoveListener(OnFacebookButtonClick);
            _vkButton.onClick.RemoveListener(OnVkButtonClick);
            _weiboButton.onClick.RemoveListener(OnWeiboButtonClick);
            LocalizationText.Language.Changed -= LanguageOnChanged;
        }
        #endregion
        #region IMPLEMENTATION

        /// <summary>
        /// Every case sets all three buttons explicitly, so no earlier state carries over. Any of
        /// the three Chinese values shows only _weiboButton. Russian shows _facebookButton and
        /// _vkButton. Every other language, for example English, shows only _facebookButton.
        /// </summary>
        private void LanguageOnChanged(SystemLanguage language)
        {
            switch (language)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    _facebookButton.gameObject.SetActive(false);
                    _vkButton.gameObject.SetActive(false);
                    _weiboButton.gameObject.SetActive(true);
                    break;
                case SystemLanguage.Russian:
                    _facebookButton.gameObject.SetActive(true);
                    _vkButton.gameObject.SetActive(true);
                    _weiboButton.gameObject.SetActive(false);
                    break;
                default:
                    _facebookButton.gameObject.SetActive(true);
                    _vkButton.gameObject.SetActive(false);
                    _weiboButton.gameObject.SetActive(false);
                    break;
            }
        }
        private void OnFacebookButtonClick()
        {
            SocialNetworksManager.ProcessFollowFbRequest();
        }

        private void OnVkButtonClick()
        {
            SocialNetworksManager.ProcessFollowVkRequest();
        }

        private void OnWeiboButtonClick()
        {
            SocialNetworksManager.ProcessFollowWeiboRequest();
        }
        #endregion
    }
}
