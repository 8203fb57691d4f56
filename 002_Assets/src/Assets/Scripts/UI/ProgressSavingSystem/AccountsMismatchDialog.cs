/*
 * Shows the signed-in account name beside the name the saved progress belongs to, and lets the
 * player either go on to unlinking or back out. Display stores both progress snapshots and the
 * caller's callback, then activates the panel. The unlink button hides the panel and forwards the
 * same snapshots and callback to the difference dialog in unlink mode. Cancel and the back button
 * report null with false. Button listeners are attached only while the object is enabled, and
 * OnDisable removes them, so re-enabling does not stack duplicates.
 */
using Assets.Scripts.Services.ProgressSavingSystem;
using Assets.Scripts.Extentions;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.ProgressSavingSystem
{
    [AddComponentMenu("Progress saving system/AccountsMismatchDialog", 4)]
    public class AccountsMismatchDialog : MonoBehaviour
    {
        [SerializeField]
        private DifferenceDialog _differenceDialog;
        [SerializeField]
        private TextMeshProUGUI _userAccountNameLabel;
        [SerializeField]
        private TextMeshProUGUI _savedAccountNameLabel;
        [SerializeField]
        private Button _unlinkProgressButton;
        [SerializeField]
        private Button _cancelButton;
        [SerializeField]
        private BackButtonHandler _backButtonHandler;
        /// <summary>
        /// Passed on unchanged to the difference dialog, so whichever dialog ends the flow answers
        /// the original caller.
        /// </summary>
        private Action<GameProgress, bool> _callback;
        private GameProgress _deviceGameProgress;
        private GameProgress _cloudGameProgress;

        private void Awake()
        {
            // Assigned once in Awake, so the back button behaves exactly like the cancel button.
            _backButtonHandler.CloseMethod = OnCancelButtonClick;
        }

        private void OnEnable()
        {
            _unlinkProgressButton.onClick.AddListener(OnUnlinkProgressButtonClick);
            _cancelButton.onClick.AddListener(OnCancelButtonClick);
        }

        private void OnDisable()
        {
            _unlinkProgressButton.onClick.RemoveListener(OnUnlinkProgressButtonClick);
            _cancelButton.onClick.RemoveListener(OnCancelButtonClick);
        }

        public void Display(string username, string savedUsername, GameProgress deviceGameProgress, GameProgress cloudGameProgress, Action<GameProgress, bool> callback)
        {
            _callback = callback;
            _userAccountNameLabel.text = username;
            _savedAccountNameLabel.text = savedUsername;
            _deviceGameProgress = deviceGameProgress;
            _cloudGameProgress = cloudGameProgress;

            gameObject.SetActive(true);
        }

        private void OnUnlinkProgressButtonClick()
        {
            gameObject.SetActive(false);
            _differenceDialog.Display(_deviceGameProgress, _cloudGameProgress, _callback, true);
        }

        private void OnCancelButtonClick()
        {
            gameObject.SetActive(false);
            _callback.SafeInvoke(null, false);
        }
    }
}
