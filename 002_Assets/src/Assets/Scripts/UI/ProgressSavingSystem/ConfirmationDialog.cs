/*
 * Final yes/no step for one chosen progress snapshot. SetData shows the snapshot through the
 * progress view, stores the callback and activates the dialog. Either answer hides the dialog and
 * reports the snapshot it showed, with true for yes and false for no, and the back button counts
 * as no.
 */
using Assets.Scripts.Services.ProgressSavingSystem;
using Assets.Scripts.Extentions;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.ProgressSavingSystem
{
    [AddComponentMenu("Progress saving system/ConfirmationDialog", 2)]
    public class ConfirmationDialog : MonoBehaviour
    {
        [SerializeField]
        private GameProgressView _progressView;
        [SerializeField]
        private Button _yesButton;
        [SerializeField]
        private Button _noButton;
        [SerializeField]
        private BackButtonHandler _backButtonHandler;
        /// <summary>
        /// Set by the difference dialog to the callback it received, so the answer reaches the
        /// caller that opened the flow.
        /// </summary>
        private Action<GameProgress, bool> _callback;

        private void Awake()
        {
            _backButtonHandler.CloseMethod = OnNoButtonClick;
        }

        private void OnEnable()
        {
            _yesButton.onClick.AddListener(OnYesButtonClick);
            _noButton.onClick.AddListener(OnNoButtonClick);
        }

        private void OnDisable()
        {
            _yesButton.onClick.RemoveListener(OnYesButtonClick);
            _noButton.onClick.RemoveListener(OnNoButtonClick);
        }

        public void SetData(GameProgress gameProgress, Action<GameProgress, bool> callback)
        {
            _callback = callback;
            _progressView.GameProgress = gameProgress;
            gameObject.SetActive(true);
        }

        private void OnYesButtonClick()
        {
            gameObject.SetActive(false);
            _callback.SafeInvoke(_progressView.GameProgress, true);
        }

        private void OnNoButtonClick()
        {
            gameObject.SetActive(false);
            // Unlike cancelling the difference dialog, declining here still passes the snapshot,
            // so a receiver has to read the bool rather than test for null.
            _callback.SafeInvoke(_progressView.GameProgress, false);
        }
    }
}
