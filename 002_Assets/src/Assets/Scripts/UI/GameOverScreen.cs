/*
 * Runs the end-of-round flow: TryToActivate decides, once per game over, which single extra
 * element appears, such as the highscore share window, leaderboard, daily quests, an ad, a rate or
 * follow button, a skin, piggy bank or test-drive offer, last moments, or a king reward. Most
 * paths also schedule Show, which brings up the restart, share and leaderboard buttons, best score
 * and currency after a short delay. Hide undoes all of it and stops the pending Show and
 * daily-quest coroutines. Closing the share window calls TryToActivate again, so the highscore
 * path reaches the leaderboard in a second pass.
 */
namespace Assets.Scripts.UI
{
    using Assets.Scripts.DailyQuests;
    using Assets.Scripts.DailyQuests.Models;
    using Assets.Scripts.Extentions;
    using Assets.Scripts.Game;
    using Assets.Scripts.PremiumPacks;
    using Assets.Scripts.Services;
    using Assets.Scripts.Services.Ads;
    using Assets.Scripts.Services.ContentSharing;
    using Assets.Scripts.Tutorial;
    using Assets.Scripts.UI.Components;
    using Assets.Scripts.UI.Components.PremiumPacks;
    using Assets.Scripts.UI.Leaderboards;
    using Assets.AlvaRa;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Rendering;

    public class GameOverScreen : MonoBehaviour
    {
        [SerializeField]
        private LastMoments _lastMoments;

        [SerializeField]
        private ButtonComponent _restartButton;

        [SerializeField]
        private ButtonComponent _openShareLastMomentsButton;

        [SerializeField]
        private ButtonComponent _openLeaderboardButton;

        [SerializeField]
        private NativeLeaderboards _nativeLeaderboards;

        [SerializeField]
        private KingRewardButton _kingRewardButton;

        [SerializeField]
        private ShareLastMomentsWindow _shareLastMomentsWindow;

        [SerializeField]
        private BuySkinButton _buySkinButton;

        [SerializeField]
        private RateButton _rateButton;

        [SerializeField]
        private FollowUsComponent _followUsButton;

        [SerializeField]
        private BuySkinButton _buyPiggyBankButton;

        [SerializeField]
        private WatchAdButton _watchAdButton;

        [SerializeField]
        private DailyOffer _dailyCrownsOffer;

        [SerializeField]
        private GameObject _testDriveButtonsContainer;

        [SerializeField]
        private List<TestDriveButton> _testDriveButtons;

        [SerializeField]
        private Leaderboard[] _leaderboards;

        [SerializeField]
        private GameObject _centralButtonsContainer;

        [SerializeField]
        private UIController _uiController;

        [SerializeField]
        private float _dailyQuestUpdatedDisplayTime;

        [SerializeField]
        private float _newDailyQuestCompleteDisplayTime;

        [SerializeField]
        private TutorialController _tutorialController;

        [SerializeField]
        private GameOverScreenPremiumPacksView _premiumPacksView;

        [SerializeField]
        private GameObject _crown;

        [SerializeField]
        private GameObject _crowns;

        [SerializeField]
        private GameObject _star;

        [SerializeField]
        private TextMeshProUGUI _starsText;

        [SerializeField]
        private GameObject _currencyBack;

        [SerializeField]
        private ReviveOffer _reviveOffer;

        [SerializeField]
        private RecordVideoToggle _recordVideoToggle;
        
        /// <summary>
        /// Caps the last-moments replay at one showing for the lifetime of this screen.
        /// </summary>
        private int _lastMomentShownCount;
        /// <summary>
        /// Set by the highscore branch of TryToActivate; the next call shows the leaderboard and
        /// clears it.
        /// </summary>
        private bool _isNewHighscore;
        private int _followUsShownCount;
        /// <summary>
        /// Number of TryToActivate calls to skip test-drive offers for, counted down by one on each
        /// call.
        /// </summary>
        private int _testDriveCooldown;
        /// <summary>
        /// Compared to a fresh random threshold each call to space out custom promotion ads.
        /// </summary>
        private int _crossPromotionCounter;
        /// <summary>
        /// Both coroutine fields are kept by reference, so Hide can stop a delayed window or Show
        /// before it fires.
        /// </summary>
        private IEnumerator _dailyQuestsWindowDisplayCoroutinePointer;
        private bool _isShown;
        private IEnumerator _showCoroutinePointer;

        /// <summary>
        /// Child components are initialized once here, before any Show or TryToActivate call.
        /// </summary>
        private void Awake()
        {
            this._lastMoments.Initialize();
            this._kingRewardButton.Initialize();
            this._watchAdButton.Initialize();

            foreach (var leaderboard in this._leaderboards)
            {
                leaderboard.Initialize();
            }
        }

        private void OnEnable()
        {
            this._shareLastMomentsWindow.Closed += this.ShareLastMomentsWindowOnClosed;
            this._openShareLastMomentsButton.Click += this.ShareButtonOnClick;
            this._openLeaderboardButton.Click += this.OpenLeaderboardButtonOnClick;
            this._restartButton.Click += this.RestartButtonOnClick;
        }

        private void OnDisable()
        {
            this._shareLastMomentsWindow.Closed -= this.ShareLastMomentsWindowOnClosed;
            this._openShareLastMomentsButton.Click -= this.ShareButtonOnClick;
            this._openLeaderboardButton.Click -= this.OpenLeaderboardButtonOnClick;
            this._restartButton.Click -= this.RestartButtonOnClick;
        }

        /// <summary>
        /// The _isShown guard makes repeated calls harmless, for example when a delayed Show fires
        /// after another caller already showed the screen.
        /// </summary>
        public void Show()
        {
            if (this._isShown)
            {
                return;
            }

            // The video recording toggle is shown only while recording runs without the native
            // recorder UI on screen.
            if (this._recordVideoToggle.VideoRecorder.IsRecording && !this._recordVideoToggle.VideoRecorder.IsNativeUIActive)
            {
                this._recordVideoToggle.Show();
            }

            // if level is before chest opening - don't show rate/king chest screen
            if (GameSettings.GameSessionsAmount == 5 && (int)GameSettings.KingChestsAmount == 1)
            {
                return;
            }

            this._uiController.ShowBotPanel();

            this._restartButton.Show();
            ScoreScript.Instance.GameOver();
       
            // Up to session 5 only the bottom panel, restart button and score finish are shown;
            // the share, leaderboard, best score and currency elements wait until session 6.
            if (GameSettings.GameSessionsAmount <= 5)
            {
                return;
            }

            this._openShareLastMomentsButton.Show();
            this._openLeaderboardButton.Show();

            GameController.Instance.UIController.BestScore.gameObject.SetActive(true);
            GameController.Instance.UIController.BestScore.SetParams(GameData.GetWorldHighscore(LevelController.CurrentWorldName));
            this._crown.gameObject.SetActive(true);
            this._crowns.gameObject.SetActive(true);
            this._star.gameObject.SetActive(true);
            this._starsText.gameObject.SetActive(true);
            this._currencyBack.gameObject.SetActive(true);

            HeartsPanel.Instance.Show();

            this._isShown = true;
        }

        public void Hide(bool immediately)
        {
            this._restartButton.Hide(immediately);
            this._openLeaderboardButton.Hide(immediately);
            this._openShareLastMomentsButton.Hide(immediately);

            // Pending delayed Show and daily-quest callbacks are stopped here so they cannot
            // reopen the screen after it has been hidden.
            CoroutinesHolder.Stop(ref this._showCoroutinePointer);
            CoroutinesHolder.Stop(ref this._dailyQuestsWindowDisplayCoroutinePointer);
            this._uiController.DailyQuestsWindow.Hide(immediately);
            this._lastMoments.Hide();

            this._centralButtonsContainer.SetActive(false);
            this._kingRewardButton.gameObject.SetActive(false);
            this._rateButton.gameObject.SetActive(false);
            this._followUsButton.gameObject.SetActive(false);
            this._buyPiggyBankButton.gameObject.SetActive(false);
            this._testDriveButtonsContainer.SetActive(false);

            foreach (var leaderboard in this._leaderboards)
            {
                leaderboard.gameObject.SetActive(false);
            }

            this._premiumPacksView.gameObject.SetActive(false);
            this._buySkinButton.gameObject.SetActive(false);
            this._watchAdButton.gameObject.SetActive(false);

            HeartsPanel.Instance.Hide();

            AlvaRaPromotionManager.HideCustomAd(immediately);

            // Clearing the flag lets the next Show run again.
            this._isShown = false;

            RoundProgressView.Instance.Hide();
            _dailyCrownsOffer.Hide(true);
        }

        /// <summary>
        /// The activeSelf check keeps a second call from reopening an offer that is already
        /// visible.
        /// </summary>
        public void OfferRevive()
        {
            if (!this._reviveOffer.gameObject.activeSelf)
            {
                RoundProgressView.Instance.Show((int)GameController.Points);

                this._reviveOffer.Show();
            }
        }

        public void TryToActivate()
        {
            // The cooldown drops by one on each activation, including re-entries from the share
            // window and the daily-quest callback.
            if (this._testDriveCooldown > 0)
            {
                this._testDriveCooldown--;
            }

            this._centralButtonsContainer.SetActive(true);

            // Falls back to the first leaderboard when none matches the current world.
            var leaderboard = this._leaderboards.FirstOrDefault(l => l.WorldName == LevelController.CurrentWorldName) ?? this._leaderboards[0];

            // A new highscore is recognized only after session 10; earlier rounds skip straight to
            // the normal flow.
            if (GameController.Points > GameData.GetWorldHighscore(LevelController.CurrentWorldName) && GameSettings.GameSessionsAmount > 10)
            {
                this._isNewHighscore = true;

                var currentLeaderboardRankIndex = leaderboard.GetLeaderboardRankIndex(GameController.Points);
                var highscoreLeaderboardRankIndex = leaderboard.GetLeaderboardRankIndex(GameData.GetWorldHighscore(LevelController.CurrentWorldName));
                var optimalDisplayAlwaysRankValue = 3;
                // Example: the old highscore ranks at index 7 and the new score at index 2, so 7 >
                // 3 and 7 > 2 make isTokenNeeded true; an old index of 3 or less never does.
                var isTokenNeeded = highscoreLeaderboardRankIndex > optimalDisplayAlwaysRankValue && highscoreLeaderboardRankIndex > currentLeaderboardRankIndex;

                this._shareLastMomentsWindow.Show(true, isTokenNeeded);

                // Hide Play( again ) button.
                this._centralButtonsContainer.SetActive(false);
                // Flags this round as a moment for the rate button, which a later round may show.
                UIController.IsGoodRateButtonMoment = true;
                GameController.Instance.ScoreApply();
                RoundProgressView.Instance.Hide();
                return;
            }

            // Reached when the highscore branch has left the flag set and this call does not enter
            // that branch again. The leaderboard opens now and Show follows 0.3 s later.
            if (this._isNewHighscore)
            {
                CoroutinesHolder.Instance.AfterSeconds(0.3f, () =>
                {
                    this.Show();
                });
                leaderboard.Show(true, false);
                this._isNewHighscore = false;
                RoundProgressView.Instance.Hide();
                return;
            }

            if (!this._uiController.DailyQuestsWindow.IsShown && DailyQuestsManager.AreQuestsAvailable)
            {
                if (this._uiController.DailyQuestsWindow.ViewModels.Any(m => m.IsUpdated))
                {
                    // Range(0, 4) yields 0 to 3, so an updated quest opens the window about one
                    // round in four.
                    if (UnityEngine.Random.Range(0, 4) == 0)
                    {
                        this._uiController.DailyQuestsWindow.Show(false);
                        ScoreScript.Instance.gameObject.SetActive(false);
                        RoundProgressView.Instance.Hide();

                        // After _dailyQuestUpdatedDisplayTime seconds the flow restarts through
                        // TryToActivate, which runs before the window is hidden and the score
                        // restored.
                        CoroutinesHolder.AfterSeconds(ref this._dailyQuestsWindowDisplayCoroutinePointer, this._dailyQuestUpdatedDisplayTime, () =>
                        {
                            this.TryToActivate();
                            this._uiController.DailyQuestsWindow.Hide(false);
                            ScoreScript.Instance.gameObject.SetActive(true);
                        });

                        return;
                    }
                }
            }

            // The default path schedules Show 0.3 s later; branches below may restart this timer
            // with a longer delay or return without touching it.
            CoroutinesHolder.AfterSeconds(ref this._showCoroutinePointer, 0.3f, () =>
            {
                this.Show();
            });
            RoundProgressView.Instance.Show((int)GameController.Points);

            // Sessions 1 to 5 apply the score and get no offers.
            if (GameSettings.GameSessionsAmount < 6)
            {
                GameController.Instance.ScoreApply();
                return;
            }

            /* Wait for 6 rounds to show a premium pack */
            if (GameSettings.GameSessionsAmount > 5)
            {
                // Post-increment compares the old value with a threshold of 10 to 14. For example,
                // with the counter at 11 and a roll of 10, 11 > 10 resets it to 0 and tries a
                // custom ad. The method returns only if that ad is displayed.
                if (_crossPromotionCounter++ > UnityEngine.Random.Range(10, 15))
                {
                    _crossPromotionCounter = 0;
                    if(AlvaRaPromotionManager.TryDisplayCustomAd())
                    { return; }
                }
                // An active test drive stops the chain here: it offers the premium pack whose
                // temporary offer matches the test-drive helmet, if that pack is available, or
                // else the test-drive skin.
                if (GameData.Characters.IsTestDriveActive)
                {
                    if (PremiumPackManager.Instance.AvailablePackDescriptions.Contains(PremiumPackManager.TempOffer)
                        && PremiumPackManager.TempOffer.HelmetId == GameData.Characters.TestDriveCharacterId)
                    {
                        this._premiumPacksView.gameObject.SetActive(true);
                    }
                    else
                    {
                        this._buySkinButton.SetData(GameData.Characters.TestDriveCharacterId);

                        UiAudioManager.Instance.PlayButtonAppearanceSound();
                    }

                    // The test drive stops when its counter has reached zero.
                    if (GameController.Instance.TestDriveCounter == 0)
                    {
                        GameController.Instance.StopTestDrive();
                    }

                    return;
                }

                /* Premium pack offer chance is 1 out of 12 if pack is available */
                if (UnityEngine.Random.Range(0, 12) == 0 && PremiumPackManager.Instance.AvailablePackDescriptions.Any())
                {
                    this._premiumPacksView.gameObject.SetActive(true);
                    RoundProgressView.Instance.Hide();
                    return;
                }

                // The rate button needs the flag from a highscore round, more than two rounds with
                // the current character, no earlier press and more than 20 sessions; showing it
                // clears the flag.
                if (UIController.IsGoodRateButtonMoment && GameData.Characters.GetPlayedRoundCount(GameController.PlayerCharacter.Id) > 2 && !GameSettings.IsRateButtonPressed && GameSettings.GameSessionsAmount > 20)
                {
                    this._rateButton.gameObject.SetActive(true);
                    UiAudioManager.Instance.PlayButtonAppearanceSound();
                    UIController.IsGoodRateButtonMoment = false;
                    return;
                }

                // Range(1, 10) gives 1 to 9, so a chance of one in nine, shown at most once per
                // screen lifetime and never after a press.
                if (UnityEngine.Random.Range(1, 10) == 1 && !GameSettings.IsFollowUsPressed && GameSettings.GameSessionsAmount > 20 && this._followUsShownCount < 1)
                {
                    this._followUsButton.gameObject.SetActive(true);
                    this._followUsShownCount++;
                    UiAudioManager.Instance.PlayButtonAppearanceSound();
                    return;
                }

                // The piggy bank offer targets CharactersList[1] while it is locked, with a chance
                // of one in 11 after session 20.
                if (!GameData.Characters.IsUnlocked(GameSettings.CharactersList[1].Id, false) && UnityEngine.Random.Range(1, 12) == 1 && GameSettings.GameSessionsAmount > 20)
                {
                    if (!GameData.Characters.IsTestDriveActive)
                    {
                        this._buyPiggyBankButton.SetData(GameSettings.CharactersList[1].Id);
                        UiAudioManager.Instance.PlayButtonAppearanceSound();
                        RoundProgressView.Instance.Hide();
                    }

                    return;
                }

                if (UnityEngine.Random.Range(1, 9) == 1 && GameSettings.GameSessionsAmount > 20 && !GameData.Characters.IsTestDriveActive)
                {
                    // Locked characters from index 2 on are candidates; with none locked the chain
                    // falls through to the next offer.
                    var locked = GameSettings.CharactersList.Skip(2).Where(c => !GameData.Characters.IsUnlocked(c.Id, false)).Select(c => c.Id).ToArray();

                    if (locked.Length > 0)
                    {
                        this._buySkinButton.SetData(locked[UnityEngine.Random.Range(0, locked.Length)]);
                        UiAudioManager.Instance.PlayButtonAppearanceSound();
                        return;
                    }
                }

                // Range(1, 9) gives a chance of one in eight, also needing the test-drive time
                // passed, no cooldown, more than one collected character and a rewarded ad ready.
                if (UnityEngine.Random.Range(1, 9) == 1 && !GameData.Characters.IsTestDriveActive && GameSettings.NextTestDriveTime < UnbiasedTime.Instance.Now()
                    && this._testDriveCooldown <= 0 && GameData.Characters.Collected.Count() > 1 && AdManager.Instance.IsRewardedVideoAdReady)
                {
                    var notUnlocked = GameSettings.TestDriveHelmets.Where(c => !GameData.Characters.IsUnlocked(c.Id, false)).ToList();
                    var characters = new List<string>();

                    // Picks distinct helmets by removing each chosen one. With three buttons and
                    // two locked helmets, both helmets are used and the third button is hidden.
                    for (int i = 0; i < this._testDriveButtons.Count && notUnlocked.Count > 0; i++)
                    {
                        int index = UnityEngine.Random.Range(0, notUnlocked.Count);

                        characters.Add(notUnlocked[index].Id);
                        notUnlocked.RemoveAt(index);
                    }

                    if (characters.Count > 0)
                    {
                        this._testDriveButtonsContainer.SetActive(true);

                        for (int i = 0; i < this._testDriveButtons.Count; i++)
                        {
                            if (i < characters.Count)
                            {
                                this._testDriveButtons[i].SetData(characters[i], "TestDrive" + i);
                            }
                            else
                            {
                                this._testDriveButtons[i].gameObject.SetActive(false);
                            }
                        }

                        return;
                    }
                    else
                    {
                        // With no locked test-drive helmet, offers pause for 10 activations.
                        this._testDriveCooldown = 10;
                    }
                }

                // Last moments plays at most once per screen lifetime, with a chance of one in 11
                // after session 15.
                if (UnityEngine.Random.Range(1, 12) == 1 && GameSettings.GameSessionsAmount > 15 && this._lastMomentShownCount < 1)
                {
                    RoundProgressView.Instance.Hide();
                    this._lastMoments.Show(FramesRecorder.Instance.Frames, FramesRecorder.Instance.FrameTime);
                    // Each nested wait needs the next animation on the same Animator to finish, so
                    // the object is deactivated only after three animations complete.
                    CoroutinesHolder.AfterNewAnimationComplete(this._lastMoments.GetComponent<Animator>(), 1.0f, () =>
                    {
                        CoroutinesHolder.AfterNewAnimationComplete(this._lastMoments.GetComponent<Animator>(), 1.0f, () =>
                        {
                            CoroutinesHolder.AfterNewAnimationComplete(this._lastMoments.GetComponent<Animator>(), 0.9f, () =>
                            {
                                this._lastMoments.gameObject.SetActive(false);
                            });
                        });
                    });
                    this._lastMomentShownCount++;
                    return;
                }
            }

            // Range(1, 5) gives 1 to 4 and only 3 or 4 pass, so a reward that is not full appears
            // half the time; a full one always does.
            bool isKingRewardDisplayed = this._kingRewardButton.IsFull || UnityEngine.Random.Range(1, 5) > 2;

            this._kingRewardButton.gameObject.SetActive(isKingRewardDisplayed);

            if(isKingRewardDisplayed)
            {
                UiAudioManager.Instance.PlayButtonAppearanceSound();
            }

            if (GameSettings.GameSessionsAmount > 10)
            {
                 // The daily crowns offer takes priority over the watch-ad button and hides the
                 // king reward. Both restart the Show timer with 1.0 s in place of 0.3 s.
                 if (GameData.NextDailyCrownsOfferTime < UnbiasedTime.Instance.Now() && AdManager.Instance.IsRewardedVideoAdReady)
                {
                    CoroutinesHolder.Stop(ref this._showCoroutinePointer);
                    CoroutinesHolder.AfterSeconds(ref this._showCoroutinePointer, 1.0f, () =>
                    {
                        this.Show();
                    });
                    this._dailyCrownsOffer.Show();
                    UiAudioManager.Instance.PlayButtonAppearanceSound();

                    if(this._kingRewardButton.gameObject.activeSelf)
                    {
                        this._kingRewardButton.gameObject.SetActive(false);
                    }
                }
                else if(this._watchAdButton.IsFull && this._watchAdButton.IsAvailable)
                {
                    CoroutinesHolder.Stop(ref this._showCoroutinePointer);
                    CoroutinesHolder.AfterSeconds(ref this._showCoroutinePointer, 1.0f, () =>
                    {
                        this.Show();
                    });
                    this._watchAdButton.gameObject.SetActive(true);
                    UiAudioManager.Instance.PlayButtonAppearanceSound();
                }
            }
        }

        /// <summary>
        /// When the game is over, closing the share window runs TryToActivate again, which
        /// continues the highscore flow into the leaderboard; otherwise the start menu opens.
        /// </summary>
        private void ShareLastMomentsWindowOnClosed(Window window)
        {
            if (GameController.Instance.isGameOver)
            {
                this.TryToActivate();
            }
            else
            {
                this._uiController.ShowStartMenu();
            }
        }

        private void ShareButtonOnClick(ButtonComponent buttonComponent)
        {
            // The screen is hidden at once so the share window opens on a clear screen.
            this.Hide(true);
            this._shareLastMomentsWindow.Show();
        }

        private void OpenLeaderboardButtonOnClick(ButtonComponent buttonComponent)
        {
            this.Hide(false);

            var leaderboard = this._leaderboards.FirstOrDefault(l => l.WorldName == LevelController.CurrentWorldName) ?? this._leaderboards[0];

            leaderboard.Show(true, true);
        }

        private void RestartButtonOnClick(ButtonComponent buttonComponent)
        {
            // The game and UI are reset before any interstitial ad is shown.
            GameController.Instance.GameReset();
            GameController.Instance.UIController.GameReset();

            if (AdManager.Instance.IsInterstitialAdReady)
            {
                AdManager.Instance.ShowInterstitialAd();
            }
        }
    }
}
