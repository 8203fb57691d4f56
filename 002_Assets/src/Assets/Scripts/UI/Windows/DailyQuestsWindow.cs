/*
 * Lists the daily quests as DailyQuestView buttons and lets the player claim a finished quest's
 * reward through a reward window. Initialize creates one view for each model in
 * DailyQuestsManager. Show plays the appearance animation, marks quests as reviewed and launches
 * the tutorial. It can also run in a read-only mode that hides the close button and blocks both
 * the back button and view clicks. Hide plays the disappearance animation and deactivates the
 * window after a delay, or deactivates it at once. Closing through the close button or the back
 * button hides the window, then raises Closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DailyQuests;
using Assets.Scripts.DailyQuests.Models;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using UnityEngine;
using System.Collections;
using Assets.Scripts.UI.Windows.RewardWindows;

#pragma warning disable 649
namespace Assets.Scripts.UI.Windows
{
    public class DailyQuestsWindow : MonoBehaviour
    {
        [SerializeField] private Transform _container;
        [SerializeField] private Animator _containerAnimator;
        [SerializeField] private DailyQuestView _buttonPrefab;
        [SerializeField] private ButtonComponent _closeButton;
        [SerializeField] private GameObject _clickBlocker;
        [SerializeField] private DailyQuestRewardWindow _rewardWindow;
        [SerializeField] private TutorialController _tutorialController;
        [SerializeField] private BackButtonHandler _backButtonHandler;

        /// <summary>
        /// The capacity of 3 is only an initial size; Initialize adds as many views as there are
        /// models.
        /// </summary>
        private readonly List<DailyQuestView> _views = new List<DailyQuestView>(3);

        /// <summary>
        /// This is the handle of the pending delayed deactivation, kept so a Show arriving during
        /// the delay can cancel it.
        /// </summary>
        private IEnumerator _hideWindowCoroutinePointer;
        /// <summary>
        /// Show sets this flag before activating the object, so OnEnable applies it to the views
        /// and the back button.
        /// </summary>
        private bool _isInteractive;

        public event Action Closed;

        public bool IsShown { get; private set; }

        /// <summary>
        /// Views whose Model is null are skipped.
        /// </summary>
        public IEnumerable<DailyQuestModel> ViewModels => _views.Where(v => v.Model != null).Select(v => v.Model);

        /// <summary>
        /// A snapshot of the models that were complete at Initialize or at the last Show. ToList
        /// fixes the snapshot, so quests completed later do not appear in it.
        /// </summary>
        public IEnumerable<DailyQuestModel> DisplayedCompleteModels { get; private set; }

        /// <summary>
        /// This is static, so it is shared by every instance and set by any Show.
        /// </summary>
        public static bool WasDisplayed { get; set; }

        public DailyQuestView GetViewByModel(DailyQuestModel model) {
            return _views.FirstOrDefault(v => v.Model == model);
        }

        private void Awake() {
            _backButtonHandler.CloseMethod = () =>
            {
                Hide();
                Closed.SafeInvoke();
            };
        }

        private void OnEnable() {
            _closeButton.Click += OnCloseButtonClicked;
            foreach (DailyQuestView view in _views) {
                view.IsInteractable = _isInteractive;
            }

            _backButtonHandler.IsBlocked = !_isInteractive;
        }

        private void OnDisable() {
            _closeButton.Click -= OnCloseButtonClicked;
        }

        public void Initialize() {
            for (int i = 0; i < DailyQuestsManager.DailyQuestsModels.Count(); i++) {
                _views.Add(Instantiate(_buttonPrefab));
                _views[i].transform.SetParent(_container, false);
                _views[i].Index = i;
                _views[i].gameObject.SetActive(true);
                _views[i].Initialize();
                _views[i].Click += OnViewClick;
            }
            DisplayedCompleteModels = ViewModels.Where(m => m.IsComplete).ToList();
        }

        private void OnViewClick(ButtonComponent buttonComponent) {
            // The clicked sender is matched by reference against the created views; an unknown
            // sender is logged and ignored.
            DailyQuestView view = _views.FirstOrDefault(v => v == buttonComponent);
            if (view == null) {
                Debug.LogError("Unable to find view, request ignored!");
                return;
            }

            // Clicks on incomplete quests do nothing. For a complete quest, the reward window
            // receives the view's FinishQuest to call.
            if (view.Model != null && view.Model.IsComplete) {
                _rewardWindow.Show(view.FinishQuest);
            }
        }

        private void OnCloseButtonClicked(ButtonComponent buttonComponent) {
            Hide();
            Closed.SafeInvoke();
        }

        public void Show(bool isInteractive = true) {
            // The manager is initialized on demand, so Show also works when nothing has set it up
            // yet.
            if(!DailyQuestsManager.IsInitialized.Value)
                DailyQuestsManager.Instance.Initialize();

            _isInteractive = isInteractive;
            gameObject.SetActive(true);
            _clickBlocker.SetActive(isInteractive);
            // This stops a deactivation still pending from an earlier animated Hide, which would
            // otherwise switch off the window right after it reappears.
            CoroutinesHolder.Stop(ref _hideWindowCoroutinePointer);
            _containerAnimator.Play("Appearance");

            if (isInteractive)
                _closeButton.Show();
            else
                _closeButton.Hide(true);

            IsShown = true;

            // Opening the window counts as reviewing the quests, so the unreviewed flag is
            // cleared.
            GameData.DailyQuests.HasUnreviewedQuests = false;
            DisplayedCompleteModels = ViewModels.Where(m => m.IsComplete).ToList();
            _tutorialController.LaunchTutorial();

            WasDisplayed = true;
        }

        public void Hide(bool immediate = false) {
            _clickBlocker.SetActive(false);
            // An immediate hide skips the disappearance animation and the delay.
            if (immediate) {
                gameObject.SetActive(false);
            } else {
                _containerAnimator.Play("Disappearance");
                // The object is turned off 2 seconds after the disappearance starts. The pointer
                // is cleared afterwards, so a later Show has nothing to stop.
                CoroutinesHolder.AfterSeconds(ref _hideWindowCoroutinePointer,2f, () => {
                    gameObject.SetActive(false);
                    _hideWindowCoroutinePointer = null;
                });
            }
            _closeButton.Hide(immediate);
            IsShown = false;
        }
    }
    
}
#pragma warning restore 649
