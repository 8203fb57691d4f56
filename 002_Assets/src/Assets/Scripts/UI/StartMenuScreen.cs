/*
 * Drives the start menu: the logo, the daily-quests, offer, followers and video-record buttons,
 * and a countdown for the temporary offer. Opening an offer window hides the menu, and closing
 * that window, the daily quests or the update window shows it again through the UIController. A
 * pack that has been applied closes its own window without bringing the menu back. Show and Hide
 * share one coroutine slot, so a delayed deactivation started by an animated Hide is cancelled if
 * Show comes first. The static IsShown flag lets Update and other code know whether the menu is
 * up.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.DailyQuests;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.PremiumPacks;
using Assets.Scripts.Services;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Components.StartScreen;
using Assets.Scripts.UI.Followers;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class StartMenuScreen : MonoBehaviour
    {
        [SerializeField]
        private DailyQuestsButton _dailyQuestsButton;

        /// <summary>
        /// Static, so it reflects the last shown or hidden start menu and can be read from
        /// anywhere.
        /// </summary>
        public static bool IsShown { get; private set; }

        [SerializeField]
        private Animator _logoAnimator;

        [SerializeField]
        private UIController _uiController;

        [SerializeField]
        private TutorialController _tutorialController;

        [SerializeField]
        private RecordVideoToggle _recordToggle;

        [SerializeField]
        private ButtonComponent _tempOfferButton;
        [SerializeField]
        private TextMeshProUGUI _tempOfferTimer;
        [SerializeField]
        private string _tempOfferTimerFormat;

        [SerializeField]
        private FollowerButton _openFollowersWindowButton;

        [SerializeField]
        private ButtonComponent _summerOfferButton;

        /// <summary>
        /// Holds the pending delayed deactivation started by an animated Hide, and is null when
        /// none is pending.
        /// </summary>
        private IEnumerator _coroutinePointer;

        private void Awake()
        {
            _summerOfferButton.Click += SummerOfferButtonOnClick;
            _tempOfferButton.Click += TempOfferButtonOnClick;
            _uiController.TempOfferWindow.Closed += PremiumPacksWindowOnClosed;
            _uiController.SummerPackWindow.Closed += PremiumPacksWindowOnClosed;
            _uiController.DailyQuestsWindow.Closed += DailyQuestsWindowOnClosed;
            _uiController.UpdateAvailabilityWindow.Closed += UpdateAvailabilityWindowOnClosed;
            PremiumPack.PackApplied += PremiumPackOnPackApplied;

            _dailyQuestsButton.Initialize(_uiController);
        }

        private void Update()
        {
           
            // While the menu is shown, the record toggle is re-checked every frame and hidden
            // whenever the recorder's native UI is active.
            if (IsShown)
            {
                if (_recordToggle.VideoRecorder.IsNativeUIActive)
                {
                    _recordToggle.Hide(true);
                }
                else
                {
                    _recordToggle.Show();
                }
            }

            // Remaining time of the temporary offer, using UnbiasedTime as the current time.
            var timerLeft = GameData.PremiumPacks.GetExpirationTime(PremiumPackManager.TempOffer.ProductId) - UnbiasedTime.Instance.Now();
            // Once a day or more is left, the first field holds total hours instead of the hour
            // part. For example, 1 day 3 h 5 min gives 27, 5; under a day, 3 h 5 min gives 3, 5.
            _tempOfferTimer.text = string.Format(_tempOfferTimerFormat, timerLeft.Days > 0 ? Mathf.FloorToInt((float)timerLeft.TotalHours) : timerLeft.Hours, timerLeft.Minutes, timerLeft.Seconds);
            // After expiry the button is disabled and hidden again on every frame, even when the
            // menu is not shown.
            if (timerLeft.TotalSeconds <= 0)
            {
                _tempOfferButton.IsInteractable = false;
                _tempOfferButton.Hide(false);
                
            }
        }


        private void OnDestroy()
        {
            _uiController.DailyQuestsWindow.Closed -= DailyQuestsWindowOnClosed;
            _tempOfferButton.Click -= TempOfferButtonOnClick;
            _summerOfferButton.Click -= SummerOfferButtonOnClick;
            _uiController.TempOfferWindow.Closed -= PremiumPacksWindowOnClosed;
            _uiController.SummerPackWindow.Closed -= PremiumPacksWindowOnClosed;
            _uiController.UpdateAvailabilityWindow.Closed -= UpdateAvailabilityWindowOnClosed;
            PremiumPack.PackApplied -= PremiumPackOnPackApplied;
        }

        private void PremiumPackOnPackApplied(PremiumPack premiumPack)
        {
            // Before hiding the window of the applied pack, its Closed handler is removed so this
            // hide does not go on to call ShowStartMenu. The handler is never attached again while
            // this object lives.
            if (premiumPack.ProductId == _uiController.TempOfferWindow.PremiumPack.ProductId)
            {
                _uiController.TempOfferWindow.Closed -= PremiumPacksWindowOnClosed;
                _uiController.TempOfferWindow.Hide(false);
            }
            else if (premiumPack.ProductId == _uiController.SummerPackWindow.PremiumPack.ProductId)
            {
                _uiController.SummerPackWindow.Closed -= PremiumPacksWindowOnClosed;
                _uiController.SummerPackWindow.Hide(false);
            }
        }

        private void SummerOfferButtonOnClick(ButtonComponent buttonComponent)
        {
            _uiController.SummerPackWindow.Show();
            // Both this and the temp offer handler reach the UIController through the
            // GameController singleton rather than the serialized _uiController.
            MonoSingleton<GameController>.Instance.UIController.HideStartMenu();
        }

        private void PremiumPacksWindowOnClosed(Window window)
        {
            _uiController.ShowStartMenu();
        }

        private void DailyQuestsWindowOnClosed()
        {
            _uiController.ShowStartMenu();
        }

        private void UpdateAvailabilityWindowOnClosed(Window window)
        {
            _uiController.ShowStartMenu();
        }

        private void TempOfferButtonOnClick(ButtonComponent buttonComponent)
        {
            _uiController.TempOfferWindow.Show();
            MonoSingleton<GameController>.Instance.UIController.HideStartMenu();
        }

        public void Show(bool isInitialTutorialOver)
        {
            gameObject.SetActive(true);
            IsShown = true;
            // Cancels a pending delayed deactivation, which would otherwise switch this freshly
            // shown screen off.
            CoroutinesHolder.Stop(ref _coroutinePointer);

            if (!isInitialTutorialOver)
            {
                // Until the initial tutorial is over, daily quests are hidden; after it, they are
                // shown but clickable only while quests are available.
                _dailyQuestsButton.Hide(true);
            }
            else
            {
                _dailyQuestsButton.Show();
                _dailyQuestsButton.IsInteractable = DailyQuestsManager.AreQuestsAvailable;
            }

            // The logo appears once any game session has been counted or the "NextIntroTime" key
            // has been saved.
            _logoAnimator.gameObject.SetActive(GameSettings.GameSessionsAmount != 0 || Assets.Scripts.Services.PlayerPrefs.HasKey("NextIntroTime"));
            _tutorialController.LaunchTutorial();
            _recordToggle.Show();
            // Offer buttons are only ever shown here, and only when the manager lists their pack
            // as available; otherwise they keep whatever state they had.
            if (MonoSingleton<PremiumPackManager>.Instance.AvailablePackDescriptions.Contains(PremiumPackManager.TempOffer))
            {
                _tempOfferButton.IsInteractable = true;
                _tempOfferButton.Show();
            }

            if (MonoSingleton<PremiumPackManager>.Instance.AvailablePackDescriptions.Contains(PremiumPackManager.SummerPack))
            {
                _summerOfferButton.IsInteractable = true;
                _summerOfferButton.Show();
            }

            if (GameData.Followers.GetWasFollowerSaved(FollowerType.Princess))
            {
                _openFollowersWindowButton.Show();
            }
            else
            {
                _openFollowersWindowButton.Hide(true);
            }

            GameController.IsGoButtonActive = true;
        }

        public void ShowIntro()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears IsShown and disables the Go button at once, even when the screen itself
        /// deactivates two seconds later.
        /// </summary>
        public void Hide(bool immediate = false)
        {
            IsShown = false;
            if (immediate)
            {
                gameObject.SetActive(false);
                _logoAnimator.gameObject.SetActive(false);
            }
            else
            {
                // An animated hide plays the logo animation and deactivates after 2 seconds
                // through the shared coroutine slot, which Show can cancel.
                _logoAnimator.Play("LogoHide");
                CoroutinesHolder.AfterSeconds(ref _coroutinePointer, 2f, () =>
                 {
                     gameObject.SetActive(false);
                     _logoAnimator.gameObject.SetActive(false);
                     _coroutinePointer = null;
                 });
            }
            _dailyQuestsButton.Hide(immediate);
            GameController.IsGoButtonActive = false;
            _recordToggle.Hide(immediate);
            _tempOfferButton.Hide(immediate);
            _summerOfferButton.Hide(immediate);
            _openFollowersWindowButton.Hide(immediate);
        }

        /// <summary>
        /// A partial hide: only the logo animation, the daily-quests button and its window are
        /// affected. IsShown, the Go button and the other buttons stay as they were.
        /// </summary>
        public void TempHide()
        {
            _logoAnimator.Play("LogoHide");
            _dailyQuestsButton.Hide(false);
            _uiController.DailyQuestsWindow.Hide(false);
        }
    }
}
