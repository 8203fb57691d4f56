/*
 * Asks whether to leave the application: yes calls Application.Quit, and no hides the dialog
 * through Hide(false).
 */
using UnityEngine;
using Assets.Scripts.UI.Components;

namespace Assets.Scripts.UI
{
    public class QuitDialog : DisplayableComponent
    {
        [SerializeField]
        private ButtonComponent _yesButton;
        [SerializeField]
        private ButtonComponent _noButton;
        [SerializeField]
        private BackButtonHandler _backButtonHandler;

        private void Awake()
        {
            // The back button goes through the same handler as the no button, so it hides the
            // dialog instead of quitting.
            _backButtonHandler.CloseMethod = () => ButtonOnClick(_noButton);
        }

        private void OnEnable()
        {
            _yesButton.Click += ButtonOnClick;
            _noButton.Click += ButtonOnClick;
        }

        private void OnDisable()
        {
            _yesButton.Click -= ButtonOnClick;
            _noButton.Click -= ButtonOnClick;
        }

        private void ButtonOnClick(ButtonComponent buttonComponent)
        {
            // Both buttons share one handler, so the clicked button is identified by reference.
            if (buttonComponent == _yesButton)
            {
                Application.Quit();
            }
            else
            {
                Hide(false);
            }
        }
    }
}
