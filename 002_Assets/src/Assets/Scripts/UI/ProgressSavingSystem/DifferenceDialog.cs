/*
 * Shows device and cloud progress side by side and lets the player pick one, in either conflict
 * mode or unlink mode. The two modes differ in title, device-button label and what the device
 * choice does. Display fills both views, records the mode and callback, picks the localization
 * keys, then activates the panel. Choosing cloud always opens the cloud confirmation dialog.
 * Choosing device opens the device confirmation dialog in conflict mode, but in unlink mode it
 * answers the callback at once with false. Cancel and the back button report null with false.
 */
using Assets.Scripts.Services.ProgressSavingSystem;
using Assets.Scripts.Extentions;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.ProgressSavingSystem
{
    [AddComponentMenu("Progress saving system/DifferenceDialog", 3)]
    public class DifferenceDialog : MonoBehaviour
    {
        [SerializeField]
        private GameProgressView _deviceGameProgressView;
        [SerializeField]
        private GameProgressView _cloudGameProgressView;
        [SerializeField]
        private ConfirmationDialog _deviceConfirmationDialog;
        [SerializeField]
        private ConfirmationDialog _cloudConfirmationDialog;
        [SerializeField]
        private TextLocalizator _title;
        [SerializeField]
        private TextLocalizator _deviceButtonLabel;
        [SerializeField]
        private Button _useDeviceDataButton;
        [SerializeField]
        private Button _useCloudDataButton;
        [SerializeField]
        private Button _cancelButton;
        /// <summary>
        /// Localization keys set in the Inspector; Display applies one title/label pair according
        /// to the mode.
        /// </summary>
        [SerializeField]
        private string _conflictTitle;
        [SerializeField]
        private string _conflictDeviceButtonLabel;
        [SerializeField]
        private string _unlinkTitle;
        [SerializeField]
        private string _unlinkDeviceButtonLabel;
        [SerializeField]
        private BackButtonHandler _backButtonHandler;
        private Action<GameProgress, bool> _callback;
        /// <summary>
        /// Kept from Display because the device button handler runs later and needs the mode.
        /// </summary>
        private bool _isUnlink;

        private void Awake()
        {
            _backButtonHandler.CloseMethod = OnCancelButtonClick;
        }

        private void OnEnable()
        {
            _useCloudDataButton.onClick.AddListener(OnUseCloudDataButtonClick);
            _useDeviceDataButton.onClick.AddListener(OnUseDeviceDataButtonClick);
            _cancelButton.onClick.AddListener(OnCancelButtonClick);
        }

        private void OnDisable()
        {
            _useCloudDataButton.onClick.RemoveListener(OnUseCloudDataButtonClick);
            _useDeviceDataButton.onClick.RemoveListener(OnUseDeviceDataButtonClick);
            _cancelButton.onClick.RemoveListener(OnCancelButtonClick);
        }

        public void Display(GameProgress deviceGameProgress, GameProgress cloudGameProgress, Action<GameProgress, bool> callback, bool isUnlik = false)
        {
            _callback = callback;
            _deviceGameProgressView.GameProgress = deviceGameProgress;
            _cloudGameProgressView.GameProgress = cloudGameProgress;
            // isUnlik defaults to false, so callers that omit it get the conflict layout and
            // behaviour.
            _isUnlink = isUnlik;

            if (isUnlik)
            {
                _title.SetLocalizationKey(_unlinkTitle);
                _deviceButtonLabel.SetLocalizationKey(_unlinkDeviceButtonLabel);
            }
            else
            {
                _title.SetLocalizationKey(_conflictTitle);
                _deviceButtonLabel.SetLocalizationKey(_conflictDeviceButtonLabel);
            }

            gameObject.SetActive(true);
        }

        private void OnUseCloudDataButtonClick()
        {
            gameObject.SetActive(false);
            // The snapshot is read back from the view rather than a separate field, so it is the
            // one last passed to Display.
            _cloudConfirmationDialog.SetData(_cloudGameProgressView.GameProgress, _callback);
        }

        private void OnUseDeviceDataButtonClick()
        {
            gameObject.SetActive(false);

            if (_isUnlink)
            {
                // In unlink mode the device choice skips confirmation and reports the device
                // snapshot with false.
                _callback.SafeInvoke(_deviceGameProgressView.GameProgress, false);
            }
            else
            {
                _deviceConfirmationDialog.SetData(_deviceGameProgressView.GameProgress, _callback);
            }
        }

        private void OnCancelButtonClick()
        {
            gameObject.SetActive(false);
            _callback.SafeInvoke(null, false);
        }
    }
}
