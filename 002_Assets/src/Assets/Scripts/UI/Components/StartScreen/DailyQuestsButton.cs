/*
 * Start-screen button that hides the start menu and opens the daily quests window through the UI
 * controller passed to Initialize. The click handler is attached only while the object is enabled.
 * Initialize must be called before the first click, because the handler uses the stored
 * controller. When shown, the button plays a blinking animation if any daily quest model is
 * complete.
 */
using System.Linq;
using Assets.Scripts.DailyQuests;

namespace Assets.Scripts.UI.Components.StartScreen
{
    public sealed class DailyQuestsButton : ButtonComponent
    {
        #region Fields

        private UIController _uiController;

        #endregion

        #region Unity messages

        private void OnEnable()
        {
            Click += OpenDailyQuestsWindowButtonOnClick;
        }

        private void OnDisable()
        {
            Click -= OpenDailyQuestsWindowButtonOnClick;
        }

        #endregion

        #region Public methods

        public void Initialize(UIController uiController)
        {
            _uiController = uiController;
        }

        public override void Show()
        {
            base.Show();

            // Null entries in the quest model collection are skipped, so a partly filled
            // collection does not throw here.
            if (DailyQuestsManager.DailyQuestsModels.Any(m => m != null && m.IsComplete))
            {
                Animator.Play("Blinking");
            }
        }

        #endregion

        #region Private methods

        private void OpenDailyQuestsWindowButtonOnClick(ButtonComponent buttonComponent)
        {
            _uiController.HideStartMenu();
            _uiController.DailyQuestsWindow.Show(true);
        }

        #endregion

    }
}
