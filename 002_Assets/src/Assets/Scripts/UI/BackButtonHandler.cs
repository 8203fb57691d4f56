/*
 * Routes the escape press to one UI handler at a time: each enabled handler pushes itself onto a
 * shared static list and subscribes to InputManager.EscapeButtonPressed, and disabling it pops it
 * and unsubscribes. Every subscribed handler is called on a press, but only the last one enabled
 * acts. That handler then either toggles the quit dialog, deactivates its own object when no
 * CloseMethod is set, or runs CloseMethod.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class BackButtonHandler : MonoBehaviour
    {
        /// <summary>
        /// Handlers in the order they were enabled; the last entry owns the escape press.
        /// </summary>
        private static readonly List<BackButtonHandler> _enabledHandlers = new List<BackButtonHandler>();

        public System.Action CloseMethod { get; set; }

        public bool IsBlocked { get; set; }

        void OnEnable()
        {
            if (_enabledHandlers.Contains(this))
            {
                Debug.LogError($"Unexpected behavior: back button handler {name} is already added!");
            }

            _enabledHandlers.Add(this);

            InputManager.EscapeButtonPressed += InputManagerOnEscapeButtonPressed;
        }

        private void OnDisable()
        {
            _enabledHandlers.Remove(this);

            InputManager.EscapeButtonPressed -= InputManagerOnEscapeButtonPressed;
        }

        private void InputManagerOnEscapeButtonPressed()
        {
            // For some reason back button handler which is not last in stack can be active
            if(_enabledHandlers.Count <= 0 || _enabledHandlers[_enabledHandlers.Count - 1] != this)
            {
                return;
            }

            // Whenever the tutorial blocker is shown or IsBlocked is set, a press shows or hides
            // the quit dialog instead of closing anything.
            if(MonoSingleton<GameController>.Instance.TutorialController.IsBlockerShown && _enabledHandlers.Count > 0 || IsBlocked)
            {
                // Cheat: if we disable firstTime quests screen we cannot touch second screen button.
                if(MonoSingleton<GameController>.Instance.UIController.QuitDialog.gameObject.activeSelf)
                {
                    MonoSingleton<GameController>.Instance.UIController.QuitDialog.Hide();
                }
                else
                {
                    MonoSingleton<GameController>.Instance.UIController.QuitDialog.Show();
                }
            }
            // Cheat: back button presses still validate.
            else if(CloseMethod == null)
            {
                gameObject.SetActive(false);
                // List.Remove just returns false if deactivating already ran OnDisable and took
                // the handler out.
                _enabledHandlers.Remove(this);
            }
            else
            {
                // A handler that is alone in the list stays there and is only taken out later by
                // OnDisable.
                if(_enabledHandlers.Count > 1)
                {
                    _enabledHandlers.Remove(this);
                }

                CloseMethod.Invoke();
            }
        }
    }
}
