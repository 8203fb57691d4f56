/*
 * Pauses the game when clicked and opens the settings window.
 */
using Assets.Scripts.Extentions;

namespace Assets.Scripts.UI.Components
{
    public class PauseButton : ButtonComponent
    {
        #region MONOBEHAVIOUR
        protected override void Awake()
        {
            base.Awake();
            Click += OnClick;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Click -= OnClick;
        }
        #endregion

        #region IMPLEMENTATION
        private void OnClick(ButtonComponent buttonComponent)
        {
            // Setting the time scale to zero freezes time-scaled updates before the settings
            // window opens, and the static IsGamePaused flag records the pause for other code.
            UnityEngine.Time.timeScale = 0;
            GameController.IsGamePaused = true;
            MonoSingleton<GameController>.Instance.UIController.ShowSettings();
        }
        #endregion
    }
}
