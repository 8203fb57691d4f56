/*
 * Binds the settings panel's buttons and toggles to stored game settings. OnEnable loads each
 * toggle from GameData and then subscribes the handlers, and OnDisable removes the same
 * subscriptions. Each handler writes the new value back and refreshes the system it affects.
 * Toggles show the positive sense (sound on, blood on) while GameData stores negated "turned off"
 * flags, so most handlers invert their argument. The language, credits and privacy buttons only
 * activate child windows.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Assets.Scripts.Services.SocialNetworking;
using ServerSharedCode.Tracking;
using Assets.Scripts.Game;
using Assets.Scripts.Services.ServerAPI;

namespace Assets.Scripts.UI.Windows
{
    public class SettingsWindow : MonoBehaviour
    {
        [SerializeField]
        private Button _languageButton;
        [SerializeField]
        private Button _restorePurchasesButton;
        [SerializeField]
        private Button _creditsButton;
        [SerializeField]
        private Button _privacyButton;
        [SerializeField]
        private ToggleComponent _soundToggle;
        [SerializeField]
        private ToggleComponent _bloodToggle;
        [SerializeField]
        private ToggleComponent _musicToggle;
        [SerializeField]
        private ToggleComponent _orientationToggle;
        [SerializeField]
        private ToggleComponent _saveProgressToggle;
        [SerializeField]
        private ToggleComponent _hapticFeedbackToggle;
        [SerializeField]
        private Button _rateUsButton;
        [SerializeField]
        private GameObject _languageWindow;
        [SerializeField]
        private CreditsWindow _creditsWindow;
        [SerializeField]
        private PrivacyWindow _privacyWindow;
        [SerializeField]
        private BackButtonHandler _backButtonHandler;

        private void Awake()
        {
            // The back button hides this window through the game's UI controller.
            _backButtonHandler.CloseMethod = () => MonoSingleton<GameController>.Instance.UIController.HideSettings();
        }

        private void OnEnable()
        {
            // Values are set before the handlers are subscribed below, so these assignments can't
            // reach the handlers and write settings back or start a progress sync.
            _soundToggle.State.Value = !GameData.Settings.IsSoundsTurnedOff;
            _bloodToggle.State.Value = !GameData.Settings.IsBloodTurnedOff;
            _musicToggle.State.Value = !GameData.Settings.IsMusicTurnedOff;
            // The orientation toggle is on whenever a fixed orientation is stored; only
            // AutoRotation shows it as off.
            _orientationToggle.State.Value = GameData.Settings.ScreenOrientation != ScreenOrientation.AutoRotation;
            _saveProgressToggle.State.Value = GameData.ProgressSynchronization.GameProgressIsSyncActivated;
            _hapticFeedbackToggle.State.Value = !GameData.Settings.IsHapticFeedbackTurnedOff;

            _languageButton.onClick.AddListener(LanguageButtonOnClicked);
            _creditsButton.onClick.AddListener(CreditsButtonOnClicked);
            _privacyButton.onClick.AddListener(PrivacyButtonOnClicked);
            _soundToggle.State.Changed += SoundToggleStateOnChanged;
            _bloodToggle.State.Changed += BloodToggleStateOnChanged;
            _musicToggle.State.Changed += MusicToggleStateOnChanged;
            _orientationToggle.State.Changed += OrientationToggleStateOnChanged;
            _saveProgressToggle.State.Changed += SaveProgressToggleStateOnChanged;
            _hapticFeedbackToggle.State.Changed += HapticFeedbackToggleStateOnChanged;

            _rateUsButton.onClick.AddListener(RateUsButtonOnClicked);
            // The haptic toggle and restore-purchases button are hidden each time the window
            // opens, whatever their state in the scene.
            _hapticFeedbackToggle.gameObject.SetActive(false);
            _restorePurchasesButton.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            // Removes exactly the subscriptions made in OnEnable, so reopening the window doesn't
            // add a second copy of each handler.
            _languageButton.onClick.RemoveListener(LanguageButtonOnClicked);
            _creditsButton.onClick.RemoveListener(CreditsButtonOnClicked);
            _privacyButton.onClick.RemoveListener(PrivacyButtonOnClicked);
            _soundToggle.State.Changed -= SoundToggleStateOnChanged;
            _bloodToggle.State.Changed -= BloodToggleStateOnChanged;
            _musicToggle.State.Changed -= MusicToggleStateOnChanged;
            _orientationToggle.State.Changed -= OrientationToggleStateOnChanged;
            _saveProgressToggle.State.Changed -= SaveProgressToggleStateOnChanged;
            _hapticFeedbackToggle.State.Changed -= HapticFeedbackToggleStateOnChanged;

            _rateUsButton.onClick.RemoveListener(RateUsButtonOnClicked);

        }

        private void LanguageButtonOnClicked()
        {
            _languageWindow.gameObject.SetActive(true);
        }

        private void RestorePurchasesButtonOnClicked()
        {
            MonoSingleton<Purchaser>.Instance.RestorePurchases();
        }

        private void CreditsButtonOnClicked()
        {
            _creditsWindow.gameObject.SetActive(true);
        }

        private void PrivacyButtonOnClicked()
        {
            _privacyWindow.gameObject.SetActive(true);
        }

        private void SoundToggleStateOnChanged(bool flag)
        {
            // Toggle on means sound on, so the stored off flag is the inverse.
            // FindObjectsOfTypeAll also returns inactive helpers, so those are updated too.
            GameData.Settings.IsSoundsTurnedOff = !flag;
            UiAudioManager.Instance.UpdateState();
            foreach (var soundSilentModeHelper in Resources.FindObjectsOfTypeAll<SoundSilentModeHelper>())
            {
                soundSilentModeHelper.UpdateState();
            }
        }

        private void BloodToggleStateOnChanged(bool flag)
        {
            GameData.Settings.IsBloodTurnedOff = !flag;
            // The static GameController.IsNoBlood is set alongside the stored flag so both agree.
            GameController.IsNoBlood = !flag;
        }

        private void MusicToggleStateOnChanged(bool flag)
        {
            GameData.Settings.IsMusicTurnedOff = !flag;
            MusicScript.Instance.UpdateState();
        }

        private void OrientationToggleStateOnChanged(bool flag)
        {
            // Turning the toggle on locks whatever orientation is in use at that moment, for
            // example Portrait if the device is held upright. Turning it off stores AutoRotation.
            var orientation = flag ? Screen.orientation : ScreenOrientation.AutoRotation;
            GameData.Settings.ScreenOrientation = orientation;
        }

        private void SaveProgressToggleStateOnChanged(bool flag)
        {
            // Enabling sync stores nothing until the sync attempt reports back. Disabling just
            // clears the flag without contacting the sync manager.
            if (flag)
            {
                MonoSingleton<SocialNetworksManager>.Instance.ProgressSavingManager.TryToSyncProgress(true, true, result =>
                {
                    GameData.ProgressSynchronization.GameProgressIsSyncActivated = result;
                    // The handler is detached while the toggle is set to the result, so writing
                    // the value doesn't rerun this method. Otherwise a result of true would
                    // re-enter the flag-true branch and start another sync.
                    _saveProgressToggle.State.Changed -= SaveProgressToggleStateOnChanged;
                    _saveProgressToggle.State.Value = result;
                    // Reattach only while enabled. If the window closed during the sync, OnDisable
                    // already dropped the handler and OnEnable will add it again, so adding it
                    // here would subscribe it twice.
                    if (isActiveAndEnabled)
                    {
                        _saveProgressToggle.State.Changed += SaveProgressToggleStateOnChanged;
                    }
                });
            }
            else
            {
                GameData.ProgressSynchronization.GameProgressIsSyncActivated = false;
            }
        }

        private void HapticFeedbackToggleStateOnChanged(bool flag)
        {
            GameData.Settings.IsHapticFeedbackTurnedOff = !flag;
        }

        private void RateUsButtonOnClicked()
        {
            SocialNetworksManager.ProcessRateRequest();
        }
    }
}
