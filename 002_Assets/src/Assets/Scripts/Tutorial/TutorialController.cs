/*
 * Runs the game's guided tutorials (locked chests, king's shop, followers, daily quests, tower,
 * revive, helmets, adventure portal) as a state machine keyed on the persisted
 * GameData.TutorialStage. LaunchTutorial either resumes the stored stage or picks the next one
 * from a fixed priority chain. It then shows a full-screen blocker and lifts the control the
 * player must press out of its layout by reparenting it into _content. Most click and state
 * handlers detach themselves, put their control back, and either highlight the next control or end
 * the stage, often by calling LaunchTutorial again to chain into the next tutorial. Controls that
 * sit inside layouts are first given an invisible clone in their old slot, and LateUpdate keeps
 * each lifted control glued to its clone's position and size. Two dictionaries carry this shared
 * state between calls: one holds the original parent and sibling index of every highlighted
 * transform, the other maps each real control to its placeholder clone.
 */
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Assets.Scripts.DailyQuests;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Followers;
using Assets.Scripts.UI.LockedChests;
using Assets.Scripts.UI.Tower;
using Assets.Scripts.UI.Windows.RewardWindows;
using GameAnalyticsSDK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// The component's enabled flag works as a switch for LateUpdate: FakeGameObjectPosition turns
    /// it on when a clone is created, and LateUpdate turns it off again once no clones remain.
    /// </summary>
    public class TutorialController : MonoBehaviour
    {
        /// <summary>
        /// Full-screen overlay shown while a tutorial step waits for input. IsBlocker compares
        /// touches against its GameObject, and several steps pause, resume or restart its Animator
        /// to control how it fades in.
        /// </summary>
        [SerializeField]
        private DisplayableComponent _blocker;
        /// <summary>
        /// Container that HighlightObject moves target controls into, taking them out of their
        /// normal parent until RemoveObjectHighlight puts them back.
        /// </summary>
        [SerializeField]
        private Transform _content;

        /// <summary>
        /// Chest window whose active state decides, in ChestSlotStateOnChanged, whether to jump
        /// straight to highlighting its close button or to relaunch the tutorial.
        /// </summary>
        [Header("LockedChests")]
        [SerializeField]
        private ChestWindow _chestWindow;
        /// <summary>
        /// Hidden by LockedChestsHighlightCloseButton if it is open, before the chest window's
        /// close button is highlighted.
        /// </summary>
        [SerializeField]
        private ParallelChestUnlockWindow _parallelChestUnlockWindow;
        /// <summary>
        /// Its Slots are searched for occupied or unlocked slots of the Tutorial rarity, and for
        /// occupied non-tutorial slots that trigger the shop tutorial.
        /// </summary>
        [SerializeField]
        private ChestPanel _chestPanel;
        /// <summary>
        /// Highlighted after the player taps the tutorial chest slot during the LockedChestSlots
        /// stage.
        /// </summary>
        [SerializeField]
        private Button _unlockChestButton;
        [SerializeField]
        private Button _closeChestWindowButton;

        /// <summary>
        /// Separate overlay used only by the shop step. While it is up, the main blocker is hidden
        /// but IsBlockerShown still reports true.
        /// </summary>
        [Header("Shop")]
        [SerializeField]
        private DisplayableComponent _shopBlocker;
        [SerializeField]
        private Button _shopButton;
        /// <summary>
        /// Disabled and scrolled to the top (a normalized value of 1) while the shop step waits for
        /// the king reward, then re-enabled on that click.
        /// </summary>
        [SerializeField]
        private ScrollRect _shopScrollRect;
        [SerializeField]
        private KingRewardButton _kingRewardButton;
        [SerializeField]
        private Button _rewardWindowCloseButton;
        /// <summary>
        /// Plays "TutorialFocus" once the king's chest reward has been received, drawing attention
        /// to the reward window's close button.
        /// </summary>
        [SerializeField]
        private Animator _rewardWindowCloseButtonAnimator;
        [SerializeField]
        private Button _shopCloseButton;

        /// <summary>
        /// The helmets screen's scroll view and its close, buy and use buttons are locked while the
        /// screen zooms in, then unlocked in LevelControllerOnZoomedIn.
        /// </summary>
        [Header("Helmets")]
        [SerializeField]
        private Button _helmetsButton;
        [SerializeField]
        private ScrollRect _helmetsScrollRect;
        /// <summary>
        /// The helper waits for a new animation on this animator to finish before it highlights the
        /// tutorial helmet.
        /// </summary>
        [SerializeField]
        private Animator _helmetsScreenAnimator;
        [SerializeField]
        private Button _buyHelmetButton;
        [SerializeField]
        private Button _useHelmetButton;
        [SerializeField]
        private Button _closeHelmetsScreenButton;

        [Header("Quests")]
        [SerializeField]
        private Button _openQuestsWindowButton;
        /// <summary>
        /// Hint panel shown in the Quests stage. The blocker stays up until its accept button is
        /// pressed.
        /// </summary>
        [SerializeField]
        private GameObject _questsHintContainer;
        [SerializeField]
        private Button _questsHintAcceptButton;
        [SerializeField]
        private Button _takeQuestRewardButton;
        [SerializeField]
        private Button _closeQuestsRewardWindowButton;
        /// <summary>
        /// Switched to "TutorialFocus" after the quest reward is taken and back to "Idle" when the
        /// reward window is closed.
        /// </summary>
        [SerializeField]
        private Animator _closeQuestsRewardWindowButtonAnimator;

        [Header("Tower")]
        [SerializeField]
        private Button _openTowerScreenButton;
        /// <summary>
        /// Highlighted during TowerWatchNewSpell while the step waits for a tap on the blocker.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _tapToStart;
        [SerializeField]
        private TowerScreen _towerScreen;
        /// <summary>
        /// Searched, inactive children included, for the TowerLevelBlock with Level 0. That block
        /// supplies both the build button and the first-spell toggle.
        /// </summary>
        [SerializeField]
        private Transform _levelBlocksContainer;
        [SerializeField]
        private Button _closeTowerScreenButton;

        [Header("Revive")]
        [SerializeField]
        private Button _useHeartButton;

        [Header("Followers")]
        [SerializeField]
        private ButtonComponent _openFollowersWindowButton;
        [SerializeField]
        private ButtonComponent _closeFollowersWindowButton;

        [Header("Adventure portal")] [SerializeField]
        private ButtonComponent _startAdventure;

        /// <summary>
        /// Controls found at runtime rather than assigned in the inspector. The tower ones are
        /// cached after the first lookup, the princess toggle is set each time the Followers stage
        /// starts, and the helmet button is set when the helmet is highlighted.
        /// </summary>
        private ToggleComponent _princessSelector;
        private ButtonComponent _buildTowerLevelButton;
        private ToggleComponent _selectFirstSpellToggle;
        private Button _highlightedHelmetButton;

        /// <summary>
        /// Used by InputManagerOnTouchStarted to confirm that a tap landed on the blocker itself.
        /// Public, so other scripts can tell blocker touches apart from real ones.
        /// </summary>
        public bool IsBlocker(GameObject obj)
        {
            return _blocker.gameObject == obj;
        }

        /// <summary>
        /// Set by ShowBlocker and HideBlocker, and directly by the shop step when the shop blocker
        /// takes the main blocker's place.
        /// </summary>
        public bool IsBlockerShown { get; private set; }

        /// <summary>
        /// Each frame, every lifted control is moved onto its invisible clone and given the clone's
        /// size, so it still looks in place under _content while its layout slot stays filled by
        /// the clone.
        /// </summary>
        private void LateUpdate()
        {
            if (_phantomButtons.Count > 0)
            {
                foreach (var pair in _phantomButtons)
                {
                    pair.Key.transform.position = pair.Value.transform.position;
                    var rectTransform = pair.Key.GetComponent<RectTransform>();
                    if (rectTransform != null)
                    {
                        // With both anchors at the same point, sizeDelta equals the rect's real
                        // size. Copying the clone's width and height therefore gives an exact
                        // match; for example, a 200×80 clone yields sizeDelta (200, 80).
                        rectTransform.anchorMax = rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                        rectTransform.sizeDelta = new Vector2(pair.Value.GetComponent<RectTransform>().rect.width, pair.Value.GetComponent<RectTransform>().rect.height);
                    }
                }
            }
            else
            {
                // No clones left, so the per-frame tracking stops until FakeGameObjectPosition
                // re-enables the component.
                enabled = false;
            }
        }

        /// <summary>
        /// If the component goes away while TowerWatchNewSpell is waiting for a tap, the tap
        /// handler can no longer run. The stage is moved on to the free-spell step, so the next
        /// launch resumes there.
        /// </summary>
        private void OnDestroy()
        {
            if (GameData.TutorialStage == TutorialStage.TowerWatchNewSpell)
            {
                GameData.TutorialStage = TutorialStage.TowerGetFreeSpell;
            }
        }

        /// <summary>
        /// Keyed by transform and only written on the first highlight of that transform. Entries
        /// are never removed, so a control highlighted again in a later step (the tower button in
        /// both tower stages, for example) is restored to the parent and index recorded the first
        /// time.
        /// </summary>
        private readonly Dictionary<Transform, PreviousParentInfo> _previousParentInfos = new Dictionary<Transform, PreviousParentInfo>();
        /// <summary>
        /// Maps each real control to its invisible clone. A non-empty map is what keeps LateUpdate
        /// doing work.
        /// </summary>
        private readonly Dictionary<GameObject, GameObject> _phantomButtons = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// Entry point that picks and starts the current tutorial step. It does nothing while the
        /// session counter is still 0, and many stages also require the start menu to be shown and
        /// no game running, otherwise the stored stage simply waits for a later call.
        /// </summary>
        public void LaunchTutorial()
        {
            if (GameSettings.GameSessionsAmount >= 1)
            {
                // The revive tutorial overrides whatever stage was stored whenever revive is
                // unlocked for this session count, has never been used and its offer is on screen.
                if (GameSettings.GameSessionsAmount >= GameSettings.ReviveUnlockRound && !GameData.Tutorial.IsReviveUsed && ReviveOffer.IsShown)
                {
                    GameAnalytics.NewDesignEvent("Revive_GameOver_Tutorial_Started");
                    Flurry.Instance.LogEvent("Revive_GameOver_Tutorial_Started");
                    GameData.TutorialStage = TutorialStage.ReviveGameOverScreen;
                }
                // Drops stages that can no longer complete, such as quests when none are available
                // or helmets with fewer than two collected characters. It logs an error and falls
                // into the None branch, so another tutorial may be chosen in the same call.
                if (((GameData.TutorialStage == TutorialStage.Quests || GameData.TutorialStage == TutorialStage.QuestsInProgress) && !DailyQuestsManager.AreQuestsAvailable)
                    || (GameData.TutorialStage == TutorialStage.Helmets && GameData.Characters.Collected.Count() < 2))
                {
                    Debug.LogError(string.Format("Resetting {0} tutorial stage", GameData.TutorialStage));
                    GameData.TutorialStage = TutorialStage.None;
                }
                switch (GameData.TutorialStage)
                {
                    // Idle stages share one chooser that tests tutorials in a fixed priority
                    // order: chests, shop, followers, quests, tower, portal. The first match
                    // stores its stage and jumps straight into that case, so it starts in this
                    // same call.
                    case TutorialStage.None:
                    case TutorialStage.KingsShopComplete:
                    case TutorialStage.ReviveStartScreen:
                        if (GameData.LockedChests.GetGatheredLockedChestsCountByRarity(LockedChestRarity.Tutorial) > 0 && !GameData.Tutorial.IsFreeLockedChestUsed)
                        {
                            GameAnalytics.NewDesignEvent("LockedChests_Tutorial_Started");
                            Flurry.Instance.LogEvent("LockedChests_Tutorial_Started");
                            GameData.TutorialStage = TutorialStage.LockedChestSlots;
                            goto case TutorialStage.LockedChestSlots;
                        }
                        // The shop tutorial starts only before any king chest has been obtained
                        // and while some slot holds a chest that is not the tutorial chest.
                        if (GameSettings.KingChestsAmount == 0 
                            && _chestPanel.Slots.Any(s => s.State.Value == ChestSlot.SlotState.Occupied && !(s.Description.Type == LockedChestRarity.Tutorial)))
                        {
                            GameAnalytics.NewDesignEvent("Shop_Tutorial_Started");
                            Flurry.Instance.LogEvent("Shop_Tutorial_Started");
                            GameData.TutorialStage = TutorialStage.KingsShop;
                            goto case TutorialStage.KingsShop;
                        }
                        if (GameData.Followers.GetIsFollowerAvailable(Player.Followers.FollowerType.Princess) && !GameData.IsFollowersTutorialComplete)
                        {
                            GameAnalytics.NewDesignEvent("Followers_Tutorial_Started");
                            GameData.TutorialStage = TutorialStage.Followers;
                            goto case TutorialStage.Followers;
                        }
                        if (DailyQuestsManager.AreQuestsAvailable && !GameData.IsQuestsTutorialComplete)
                        {
                            GameAnalytics.NewDesignEvent("Quests_Tutorial_Started");
                            Flurry.Instance.LogEvent("Quests_Tutorial_Started");
                            GameData.TutorialStage = TutorialStage.Quests;
                            goto case TutorialStage.Quests;
                        }
                        // Needs the unlock round reached, an unbuilt tower and enough stars for
                        // level 0. For example, with 50 stars and a level-0 price of 40, the tower
                        // tutorial starts.
                        if (GameSettings.GameSessionsAmount >= GameSettings.TowerUnlockRound && GameData.Tower.CurrentLevel == 0 
                            && GameData.Resources.Stars >= GameData.Tower.GetLevelUpgradePrice(0))
                        {
                            GameAnalytics.NewDesignEvent("Tower_Tutorial_Started");
                            Flurry.Instance.LogEvent("Tower_Tutorial_Started");
                            GameData.TutorialStage = TutorialStage.Tower;
                            goto case TutorialStage.Tower;
                        }
                        // No jump here: the portal stage is only stored, and its case runs on a
                        // later LaunchTutorial call.
                        if (!GameData.IsAdventuresPortalLocked && !GameData.Tutorial.IsAdventuresPortalTutorialComplete)
                        {
                            GameData.TutorialStage = TutorialStage.AdventuresPortal;
                        }
                        break;
                    case TutorialStage.AdventuresPortal:
                        // Needs the adventures window open and at least one energy. Otherwise the
                        // stage is kept and retried next time.
                        if (MonoSingleton<GameController>.Instance.UIController.AdventuresWindow.gameObject.activeSelf &&
                            GameData.Resources.Energy.Value > 0)
                        {
                            ShowBlocker();
                            // The clone must be made before HighlightObject, because it copies the
                            // button's current parent and sibling index, and after highlighting
                            // the parent would be _content. Every faked step keeps this order.
                            FakeGameObjectPosition(_startAdventure.gameObject);
                            HighlightObject(_startAdventure.transform);
                            _startAdventure.Click += StartAdventureOnClick;
                        }
                        break;
                    case TutorialStage.Followers:
                        if (StartMenuScreen.IsShown && !GameController.isGameStarted)
                        {
                            // Looks for the princess entry among the followers window's items,
                            // inactive ones included. If the item or its toggle is missing, the
                            // stage stays Followers with no blocker shown.
                            var item = MonoSingleton<GameController>.Instance.UIController.FollowersWindow.GetComponentsInChildren<FollowersWindowItem>(true).FirstOrDefault(windowItem => windowItem.FollowerData != null && windowItem.FollowerData.Key == Player.Followers.FollowerType.Princess);
                            if (item != null)
                            {
                                var princessSelector = item.GetComponentInChildren<ToggleComponent>();
                                if (princessSelector != null)
                                {
                                    _princessSelector = princessSelector;
                                    ShowBlocker();
                                    // Speed 0 freezes the blocker's appearance animation for the
                                    // 0.5 s delay. After the delay it resumes and the
                                    // open-followers button is highlighted.
                                    _blocker.Animator.speed = 0f;
                                    MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.5f, () =>
                                    {
                                        _blocker.Animator.speed = 1f;
                                        _openFollowersWindowButton.Click += OpenFollowersButtonOnClick;
                                        HighlightObject(_openFollowersWindowButton.transform);
                                        GameAnalytics.NewDesignEvent("Followers_Tutorial_Open_Window_Button_Highlighted");
                                    });
                                }
                            }
                        }
                        break;
                    case TutorialStage.LockedChestSlots:
                        if (StartMenuScreen.IsShown && !GameController.isGameStarted)
                        {
                            // Only the first occupied tutorial slot is highlighted, but every
                            // occupied tutorial slot is watched below so an unlock or emptying by
                            // any route is noticed.
                            var chestSlot = _chestPanel.Slots.FirstOrDefault(s => s.State.Value == ChestSlot.SlotState.Occupied && s.Description.Type == LockedChestRarity.Tutorial);
                            if (chestSlot != null)
                            {
                                ShowBlocker();
                                _blocker.Animator.speed = 0f;
                                foreach (var slot in _chestPanel.Slots.Where(s => s.State.Value == ChestSlot.SlotState.Occupied && s.Description.Type == LockedChestRarity.Tutorial))
                                {
                                    slot.State.Changed += ChestSlotStateOnChanged;
                                }
                                MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.5f, () =>
                                {
                                    _blocker.Animator.speed = 1f;
                                    // ChestSlotOnClick continues the flow. It branches on the
                                    // stage, so the same handler serves this case and the
                                    // in-progress case.
                                    chestSlot.Click += ChestSlotOnClick;
                                    // Fake position for locked slot
                                    chestSlot.enabled = false;
                                    // The slot component was disabled just before this call, so
                                    // the invisible copy is created with its ChestSlot disabled,
                                    // while the real slot is switched back on right after.
                                    FakeGameObjectPosition(chestSlot.gameObject);
                                    chestSlot.enabled = true;
                                    HighlightObject(chestSlot.transform);
                                    GameAnalytics.NewDesignEvent("LockedChests_Tutorial_Chest_Slot_Highlighted");
                                    Flurry.Instance.LogEvent("LockedChests_Tutorial_Chest_Slot_Highlighted");
                                });
                            }
                        }
                        break;
                    case TutorialStage.LockedChestInProgress:
                        if (StartMenuScreen.IsShown && !GameController.isGameStarted)
                        {
                            // The in-progress case looks for the tutorial chest once it has been
                            // unlocked. Tapping it leads to the chest window's close button being
                            // highlighted.
                            var chestSlot = _chestPanel.Slots.FirstOrDefault(s => s.State.Value == ChestSlot.SlotState.Unlocked && s.Description.Type == LockedChestRarity.Tutorial);
                            if (chestSlot != null)
                            {
                                ShowBlocker();
                                _blocker.Animator.speed = 0f;
                                MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.5f, () =>
                                {
                                    _blocker.Animator.speed = 1f;
                                    chestSlot.Click += ChestSlotOnClick;
                                    // Fake position for unlocked slot
                                    chestSlot.enabled = false;
                                    FakeGameObjectPosition(chestSlot.gameObject);
                                    chestSlot.enabled = true;
                                    HighlightObject(chestSlot.transform);
                                    GameAnalytics.NewDesignEvent("LockedChests_Tutorial_Unlocked_Chest_Slot_Highlighted");
                                    Flurry.Instance.LogEvent("LockedChests_Tutorial_Chest_Slot_Highlighted");
                                });
                            }
                        }
                        break;
                    case TutorialStage.KingsShop:
                        // If the next free gift is still in the future, the shop step cannot give
                        // a reward, so the stage is abandoned rather than shown.
                        if (GameData.NextGiftTime.Value > UnbiasedTime.Instance.Now())
                        {
                            GameData.TutorialStage = TutorialStage.None;
                        }
                        else
                        {
                            if (StartMenuScreen.IsShown && !GameController.isGameStarted)
                            {
                                ShowBlocker();
                                _shopButton.onClick.AddListener(ShopButtonOnClick);
                                HighlightObject(_shopButton.transform);
                                GameAnalytics.NewDesignEvent("Shop_Tutorial_Open_Button_Highlighted");
                                Flurry.Instance.LogEvent("Shop_Tutorial_Open_Button_Highlighted");
                            }
                        }
                        break;
                    case TutorialStage.Helmets:
                        if (StartMenuScreen.IsShown && !GameController.isGameStarted)
                        {
                            ShowBlocker();
                            _helmetsButton.onClick.AddListener(HelmetsButtonOnClick);
                            HighlightObject(_helmetsButton.transform);
                            GameAnalytics.NewDesignEvent("Helmets_Tutorial_Open_Button_Highlighted");
                            Flurry.Instance.LogEvent("Helmets_Tutorial_Open_Button_Highlighted");
                        }
                        break;
                    case TutorialStage.Quests:
                        // If the quests window is already open, the hint appears at once.
                        // Otherwise the open button is highlighted and its handler shows the same
                        // hint.
                        if (MonoSingleton<GameController>.Instance.UIController.DailyQuestsWindow.IsShown)
                        {
                            ShowBlocker();
                            _questsHintContainer.SetActive(true);
                            _questsHintAcceptButton.onClick.AddListener(QuestsHintAcceptButtonOnClick);
                            GameAnalytics.NewDesignEvent("Quests_Tutorial_Hint_Button_Highlighted");
                            Flurry.Instance.LogEvent("Quests_Tutorial_Hint_Button_Highlighted");
                        }
                        else if (StartMenuScreen.IsShown && !GameController.isGameStarted)
                        {
                            ShowBlocker();
                            _openQuestsWindowButton.onClick.AddListener(OpenQuestsWindowButtonOnClick);
                            HighlightObject(_openQuestsWindowButton.transform);
                        }
                        break;
                    case TutorialStage.QuestsInProgress:
                        // Acts only when at least one quest view model is complete. In the open
                        // window that quest's button is highlighted, while on the start menu the
                        // open-window button is highlighted first.
                        var completedQuestModel = MonoSingleton<GameController>.Instance.UIController.DailyQuestsWindow.ViewModels.FirstOrDefault(m => m.IsComplete);
                        if (completedQuestModel != null)
                        {
                            if (MonoSingleton<GameController>.Instance.UIController.DailyQuestsWindow.IsShown && !MonoSingleton<GameController>.Instance.isGameOver)
                            {
                                BlockQuestsWindow(completedQuestModel);
                            }
                            else if (StartMenuScreen.IsShown && !GameController.isGameStarted)
                            {
                                ShowBlocker();
                                // The in-progress handler only restores the open button. The
                                // blocker stays shown, and this class takes no further step from
                                // that click.
                                _openQuestsWindowButton.onClick.AddListener(OpenQuestWindowButtonInProgressOnClick);
                                HighlightObject(_openQuestsWindowButton.transform);
                            }
                        }
                        break;
                    case TutorialStage.Tower:
                        if (StartMenuScreen.IsShown && !GameController.isGameStarted)
                        {
                            ShowBlocker();
                            HighlightObject(_openTowerScreenButton.transform);
                            // Tower and TowerGetFreeSpell share this click handler, which branches
                            // on the stage to highlight either the build button or the first-spell
                            // toggle.
                            _openTowerScreenButton.onClick.AddListener(OpenTowerScreenButtonOnClick);
                            GameAnalytics.NewDesignEvent("Tower_Tutorial_Open_Button_Highlighted");
                            Flurry.Instance.LogEvent("Tower_Tutorial_Open_Button_Highlighted");
                        }
                        break;
                    case TutorialStage.TowerGetFreeSpell:
                        if (StartMenuScreen.IsShown && !GameController.isGameStarted)
                        {
                            ShowBlocker();
                            HighlightObject(_openTowerScreenButton.transform);
                            _openTowerScreenButton.onClick.AddListener(OpenTowerScreenButtonOnClick);
                            GameAnalytics.NewDesignEvent("Tower_Tutorial_Open_Button_2nd_Highlighted");
                            Flurry.Instance.LogEvent("Tower_Tutorial_Open_Button_2nd_Highlighted");
                        }
                        break;
                    case TutorialStage.ReviveGameOverScreen:
                        // Leaves the stage as it is and returns early if revive is not unlocked
                        // yet or has already been used.
                        if (GameSettings.GameSessionsAmount < GameSettings.ReviveUnlockRound || GameData.Tutorial.IsReviveUsed)
                        {
                            Debug.LogError("Preventing ReviveTutorial blocking");
                            return;
                        }
                        if (ReviveOffer.IsShown)
                        {
                            ShowBlocker();
                            // The blocker fades in slowly, and the heart button is faked and
                            // highlighted 1.25 s later.
                            _blocker.Animator.Play("SlowAppearance");
                            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(1.25f, () =>
                            {
                                FakeGameObjectPosition(_useHeartButton.gameObject);
                                HighlightObject(_useHeartButton.transform);
                                _useHeartButton.onClick.AddListener(UseHeartButtonOnClick);
                            });
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Second followers step: the open button goes back to its place and the princess toggle is
        /// lifted out of the window instead.
        /// </summary>
        private void OpenFollowersButtonOnClick(ButtonComponent buttonComponent)
        {
            _openFollowersWindowButton.Click -= OpenFollowersButtonOnClick;
            RemoveObjectHighlight(_openFollowersWindowButton.transform);
            _princessSelector.State.Changed += StateOnChanged;
            // Fake position for selector component
            FakeGameObjectPosition(_princessSelector.gameObject);
            HighlightObject(_princessSelector.transform);
            GameAnalytics.NewDesignEvent("Followers_Tutorial_Selector_Highlighted");
        }

        /// <summary>
        /// Runs on any change of the toggle, whichever value it takes, and moves the highlight on
        /// to the close button.
        /// </summary>
        private void StateOnChanged(bool flag)
        {
            _princessSelector.State.Changed -= StateOnChanged;
            RemoveObjectHighlight(_princessSelector.transform);
            StopFakingPosition(_princessSelector.gameObject);
            _closeFollowersWindowButton.Click += CloseFollowersWindowButtonOnClick;
            HighlightObject(_closeFollowersWindowButton.transform);
            GameAnalytics.NewDesignEvent("Followers_Tutorial_Close_Button_Highlighted");
        }

        private void CloseFollowersWindowButtonOnClick(ButtonComponent buttonComponent)
        {
            _closeFollowersWindowButton.Click -= CloseFollowersWindowButtonOnClick;
            RemoveObjectHighlight(_closeFollowersWindowButton.transform);
            GameAnalytics.NewDesignEvent("Followers_Tutorial_Finished");
            // Marks the followers tutorial done so the chooser in LaunchTutorial will not start it
            // again.
            GameData.IsFollowersTutorialComplete = true;
            GameData.TutorialStage = TutorialStage.None;
            HideBlocker();
        }

        /// <summary>
        /// Ends the revive tutorial. The stage is cleared one frame later, so anything still
        /// handling this click in the current frame sees ReviveGameOverScreen.
        /// </summary>
        private void UseHeartButtonOnClick()
        {
            HideBlocker();
            RemoveObjectHighlight(_useHeartButton.transform);
            StopFakingPosition(_useHeartButton.gameObject);
            _useHeartButton.onClick.RemoveListener(UseHeartButtonOnClick);
            MonoSingleton<CoroutinesHolder>.Instance.AfterFrames(1, () =>
            {
                GameData.TutorialStage = TutorialStage.None;
            });
        }

        /// <summary>
        /// Shared by both chest stages; the ButtonComponent is cast back to the ChestSlot that
        /// raised it. In LockedChestSlots it moves on to the unlock button, and in
        /// LockedChestInProgress it moves on to the close button.
        /// </summary>
        private void ChestSlotOnClick(ButtonComponent buttonComponent)
        {
            var chestSlot = (ChestSlot)buttonComponent;
            chestSlot.Click -= ChestSlotOnClick;
            _blocker.Animator.speed = 1f;
            StopFakingPosition(chestSlot.gameObject);
            RemoveObjectHighlight(chestSlot.transform);
            if (GameData.TutorialStage == TutorialStage.LockedChestSlots)
            {
                HighlightObject(_unlockChestButton.transform);
                _unlockChestButton.onClick.AddListener(UnlockChestButtonOnClick);
                // Layer -1 with time 0 restarts the blocker's slow fade from its start even if it
                // was already playing.
                _blocker.Animator.Play("SlowAppearance", -1, 0f);
                GameAnalytics.NewDesignEvent("LockedChests_Tutorial_Unlock_Button_Highlighted");
                Flurry.Instance.LogEvent("LockedChests_Tutorial_Unlock_Button_Highlighted");
            }
            else if (GameData.TutorialStage == TutorialStage.LockedChestInProgress)
            {
                LockedChestsHighlightCloseButton();
            }
        }

        /// <summary>
        /// Hides the blocker and moves to LockedChestInProgress. The next step comes from
        /// ChestSlotStateOnChanged or a later LaunchTutorial once the chest has unlocked.
        /// </summary>
        private void UnlockChestButtonOnClick()
        {
            _unlockChestButton.onClick.RemoveListener(UnlockChestButtonOnClick);
            RemoveObjectHighlight(_unlockChestButton.transform);
            HideBlocker();
            GameData.TutorialStage = TutorialStage.LockedChestInProgress;
            GameAnalytics.NewDesignEvent("LockedChests_Tutorial_Unlock_Button_Clicked");
            Flurry.Instance.LogEvent("LockedChests_Tutorial_Unlock_Button_Clicked");
        }

        /// <summary>
        /// First closes the permissions, parallel-unlock and not-enough-crowns windows if any are
        /// open. It then highlights the chest window's close button and holds the restarted blocker
        /// animation at its start for 2 s.
        /// </summary>
        private void LockedChestsHighlightCloseButton()
        {
            if (MonoSingleton<GameController>.Instance.UIController.PermissionsExplanationWindow.IsShown)
            {
                MonoSingleton<GameController>.Instance.UIController.PermissionsExplanationWindow.Close();
            }
            if (_parallelChestUnlockWindow.gameObject.activeSelf)
            {
                _parallelChestUnlockWindow.Hide(true);
            }
            if (MonoSingleton<NotEnoughCrownsScreen>.Instance.gameObject.activeSelf)
            {
                MonoSingleton<NotEnoughCrownsScreen>.Instance.Hide();
            }
            HighlightObject(_closeChestWindowButton.transform);
            _closeChestWindowButton.onClick.AddListener(CloseChestHelmetButtonOnClick);
            _blocker.Animator.Play("SlowAppearance", -1, 0f);
            _blocker.Animator.speed = 0f;
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(2f, () =>
            {
                _blocker.Animator.speed = 1f;
            });
            // With more than one collected character, the stage moves to Helmets now, so the
            // LaunchTutorial run by the close-button handler goes on to the helmets tutorial.
            if (GameData.Characters.Collected.Count() > 1)
            {
                GameData.TutorialStage = TutorialStage.Helmets;
            }
            GameAnalytics.NewDesignEvent("LockedChests_Tutorial_Close_Button_Highlighted");
            Flurry.Instance.LogEvent("LockedChests_Tutorial_Close_Button_Highlighted");
        }

        /// <summary>
        /// Reacts only when a watched tutorial slot becomes Unlocked or Empty, then detaches from
        /// every slot so this runs once. It continues only on the start menu with no game running
        /// or over.
        /// </summary>
        private void ChestSlotStateOnChanged(ChestSlot.SlotState slotState)
        {
            if (slotState == ChestSlot.SlotState.Unlocked || slotState == ChestSlot.SlotState.Empty)
            {
                foreach (var slot in _chestPanel.Slots)
                {
                    slot.State.Changed -= ChestSlotStateOnChanged;
                }
                if (!GameController.isGameStarted && !MonoSingleton<GameController>.Instance.isGameOver && StartMenuScreen.IsShown)
                {
                    if (_chestWindow.gameObject.activeSelf)
                    {
                        ShowBlocker();
                        LockedChestsHighlightCloseButton();
                    }
                    else
                    {
                        LaunchTutorial();
                    }
                }
            }
        }

        private void CloseChestHelmetButtonOnClick()
        {
            _closeChestWindowButton.onClick.RemoveListener(CloseChestHelmetButtonOnClick);
            RemoveObjectHighlight(_closeChestWindowButton.transform);
            HideBlocker();
            LaunchTutorial();
            GameAnalytics.NewDesignEvent("LockedChests_Tutorial_Close_Button_Click");
            Flurry.Instance.LogEvent("LockedChests_Tutorial_Close_Button_Click");
        }

        /// <summary>
        /// Tower flow: in Tower the level-0 build button is lifted, and in TowerGetFreeSpell that
        /// level's spell toggle is. If the level-0 block cannot be found, the tutorial is ended.
        /// </summary>
        private void OpenTowerScreenButtonOnClick()
        {
            _openTowerScreenButton.onClick.RemoveListener(OpenTowerScreenButtonOnClick);
            RemoveObjectHighlight(_openTowerScreenButton.transform);
            if (GameData.TutorialStage == TutorialStage.Tower)
            {
                if (_buildTowerLevelButton == null)
                {
                    var levelBlock = _levelBlocksContainer.GetComponentsInChildren<TowerLevelBlock>(true).FirstOrDefault(b => b.Level == 0);
                    if (levelBlock == null)
                    {
                        Debug.LogError("Unable to find TowerLevelBlock! Terminating tutorial");
                        GameData.TutorialStage = TutorialStage.None;
                        return;
                    }
                    _buildTowerLevelButton = levelBlock.BuildButton;
                }
                FakeGameObjectPosition(_buildTowerLevelButton.gameObject);
                HighlightObject(_buildTowerLevelButton.transform);
                _buildTowerLevelButton.Click += BuildTowerLevelButtonOnClick;
                GameAnalytics.NewDesignEvent("Tower_Tutorial_Build_Tower_Level_Highlighted");
                Flurry.Instance.LogEvent("Tower_Tutorial_Build_Tower_Level_Highlighted");
            }
            else if (GameData.TutorialStage == TutorialStage.TowerGetFreeSpell)
            {
                if (_selectFirstSpellToggle == null)
                {
                    var levelBlock = _levelBlocksContainer.GetComponentsInChildren<TowerLevelBlock>(true).FirstOrDefault(b => b.Level == 0);
                    if (levelBlock == null)
                    {
                        Debug.LogError("Unable to find TowerLevelBlock! Terminating tutorial");
                        GameData.TutorialStage = TutorialStage.None;
                        return;
                    }
                    _selectFirstSpellToggle = levelBlock.GetComponentInChildren<ToggleComponent>(true);
                }
                // The tower view is centred on level 0 two frames later, while the toggle is faked
                // and highlighted right away.
                MonoSingleton<CoroutinesHolder>.Instance.AfterFrames(2, () => _towerScreen.CenterOnLevel(0));
                FakeGameObjectPosition(_selectFirstSpellToggle.gameObject);
                HighlightObject(_selectFirstSpellToggle.transform);
                _selectFirstSpellToggle.State.Changed += SelectFirstSpellToggleStateOnChanged;
                GameAnalytics.NewDesignEvent("Tower_Tutorial_Get_Free_Spell_Highlighted");
                Flurry.Instance.LogEvent("Tower_Tutorial_Get_Free_Spell_Highlighted");
            }
        }

        /// <summary>
        /// After building, the stage becomes TowerWatchNewSpell and the step waits for the player
        /// to tap the blocker, with the tap prompt lifted above it.
        /// </summary>
        private void BuildTowerLevelButtonOnClick(ButtonComponent buttonComponent)
        {
            _buildTowerLevelButton.Click -= BuildTowerLevelButtonOnClick;
            RemoveObjectHighlight(_buildTowerLevelButton.transform);
            StopFakingPosition(_buildTowerLevelButton.gameObject);
            GameData.TutorialStage = TutorialStage.TowerWatchNewSpell;
            InputManager.TouchStarted += InputManagerOnTouchStarted;
            HighlightObject(_tapToStart.transform);
            _blocker.Animator.Play("SlowAppearance");
            GameAnalytics.NewDesignEvent("Tower_Tutorial_Build_Tower_Level_Clicked");
            Flurry.Instance.LogEvent("Tower_Tutorial_Build_Tower_Level_Clicked");
        }

        private void InputManagerOnTouchStarted(GameObject[] gameObjects)
        {
            // Accepts only a touch whose hit list is exactly the blocker. A touch reporting the
            // blocker and the prompt text, a list of two, is ignored.
            if (gameObjects.Length == 1 && IsBlocker(gameObjects[0]))
            {
                InputManager.TouchStarted -= InputManagerOnTouchStarted;
                var levelBlock = _levelBlocksContainer.GetComponentsInChildren<TowerLevelBlock>(true).FirstOrDefault(b => b.Level == 0);
                if (levelBlock != null)
                {
                    _selectFirstSpellToggle = levelBlock.GetComponentInChildren<ToggleComponent>(true);
                }
                // The toggle is looked up again. With no toggle the tutorial ends, otherwise the
                // next launch resumes at the free-spell step.
                GameData.TutorialStage = _selectFirstSpellToggle == null ? TutorialStage.None : TutorialStage.TowerGetFreeSpell;
                RemoveObjectHighlight(_tapToStart.transform);
                HideBlocker();
                GameAnalytics.NewDesignEvent("Tower_Tutorial_Island_Shown");
                Flurry.Instance.LogEvent("Tower_Tutorial_Island_Shown");
            }
        }

        /// <summary>
        /// Ignores the toggle being switched off. The stage is cleared before the close button is
        /// highlighted, so that last highlight is not resumed if interrupted.
        /// </summary>
        private void SelectFirstSpellToggleStateOnChanged(bool flag)
        {
            if (flag)
            {
                _selectFirstSpellToggle.State.Changed -= SelectFirstSpellToggleStateOnChanged;
                RemoveObjectHighlight(_selectFirstSpellToggle.transform);
                StopFakingPosition(_selectFirstSpellToggle.gameObject);
                _blocker.Animator.Play("SlowAppearance", -1, 0f);
                GameData.TutorialStage = TutorialStage.None;
                _closeTowerScreenButton.onClick.AddListener(CloseTowerScreenButtonOnClick);
                HighlightObject(_closeTowerScreenButton.transform);
                GameAnalytics.NewDesignEvent("Tower_Tutorial_Get_Free_Spell_Click");
                Flurry.Instance.LogEvent("Tower_Tutorial_Get_Free_Spell_Click");
            }
        }

        /// <summary>
        /// Final tower step: hides the blocker and returns the close button. The stage was already
        /// cleared when the spell was chosen.
        /// </summary>
        private void CloseTowerScreenButtonOnClick()
        {
            HideBlocker();
            _closeTowerScreenButton.onClick.RemoveListener(CloseTowerScreenButtonOnClick);
            RemoveObjectHighlight(_closeTowerScreenButton.transform);
            GameAnalytics.NewDesignEvent("Tower_Tutorial_Close_Button_Click");
            Flurry.Instance.LogEvent("Tower_Tutorial_Close_Button_Click");
        }

        private void OpenQuestWindowButtonInProgressOnClick()
        {
            _openQuestsWindowButton.onClick.RemoveListener(OpenQuestWindowButtonInProgressOnClick);
            RemoveObjectHighlight(_openQuestsWindowButton.transform);
        }

        /// <summary>
        /// If the window has no view for the completed quest, nothing is shown. The blocker's slow
        /// fade restarts only when the view is not full.
        /// </summary>
        private void BlockQuestsWindow(Assets.Scripts.DailyQuests.Models.DailyQuestModel completedQuestModel)
        {
            var view = MonoSingleton<GameController>.Instance.UIController.DailyQuestsWindow.GetViewByModel(completedQuestModel);
            if (view != null)
            {
                ShowBlocker();
                if (!view.IsFull)
                {
                    _blocker.Animator.Play("SlowAppearance", -1, 0f);
                }
                FakeGameObjectPosition(view.AdditionalButton.gameObject);
                view.AdditionalButton.onClick.AddListener(QuestButtonOnClicked);
                HighlightObject(view.AdditionalButton.transform);
                GameAnalytics.NewDesignEvent("Quests_Tutorial_Completed_Quest_Highlighted");
                Flurry.Instance.LogEvent("Quests_Tutorial_Completed_Quest_Highlighted");
            }
        }

        private void QuestButtonOnClicked()
        {
            _blocker.Animator.Play("SlowAppearance", -1, 0f);
            // Iterates over a copy because StopFakingPosition removes entries, and changing a
            // Dictionary during foreach throws. Every faked control that has a Button is restored,
            // not only the quest button.
            foreach (var pair in _phantomButtons.ToArray())
            {
                var button = pair.Key.GetComponent<Button>();
                if (button == null)
                {
                    continue;
                }
                button.onClick.RemoveListener(QuestButtonOnClicked);
                RemoveObjectHighlight(button.transform);
                StopFakingPosition(pair.Key);
            }
            FakeGameObjectPosition(_takeQuestRewardButton.gameObject);
            _takeQuestRewardButton.onClick.AddListener(TakeQuestRewardButtonOnClick);
            HighlightObject(_takeQuestRewardButton.transform);
            GameAnalytics.NewDesignEvent("Quests_Tutorial_Get_Quest_Reward_Button_Highlighted");
            Flurry.Instance.LogEvent("Quests_Tutorial_Get_Quest_Reward_Button_Highlighted");
        }

        /// <summary>
        /// Marks the quests tutorial complete at once but clears the stage one frame later. Instead
        /// of lifting the reward window's close button, it plays a focus animation on it.
        /// </summary>
        private void TakeQuestRewardButtonOnClick()
        {
            HideBlocker();
            RemoveObjectHighlight(_takeQuestRewardButton.transform);
            _takeQuestRewardButton.onClick.RemoveListener(TakeQuestRewardButtonOnClick);
            CoroutinesHolder.NextFrame(() =>
            {
                GameData.TutorialStage = TutorialStage.None;
            });
            GameData.IsQuestsTutorialComplete = true;
            StopFakingPosition(_takeQuestRewardButton.gameObject);
            _closeQuestsRewardWindowButton.onClick.AddListener(CloseQuestsRewardWindowButtonOnClick);
            _closeQuestsRewardWindowButtonAnimator.Play("TutorialFocus");
            RewardWindow.RewardReceived += QuestRewardWindowOnRewardReceived;
            GameAnalytics.NewDesignEvent("Quests_Tutorial_Get_Quest_Reward_Button_Clicked");
            Flurry.Instance.LogEvent("Quests_Tutorial_Get_Quest_Reward_Button_Clicked");
        }

        /// <summary>
        /// Only the daily-quest reward window ends this wait; rewards from other window types leave
        /// the subscription in place.
        /// </summary>
        private void QuestRewardWindowOnRewardReceived(System.Type type, List<RewardInformation> rewardInformations)
        {
            if (type == typeof (DailyQuestRewardWindow))
            {
                RewardWindow.RewardReceived -= QuestRewardWindowOnRewardReceived;
                GameAnalytics.NewDesignEvent("Quests_Tutorial_Close_Button_Highlighted");
                Flurry.Instance.LogEvent("Quests_Tutorial_Close_Button_Highlighted");
            }
        }

        private void CloseQuestsRewardWindowButtonOnClick()
        {
            _closeQuestsRewardWindowButton.onClick.RemoveListener(CloseQuestsRewardWindowButtonOnClick);
            _closeQuestsRewardWindowButtonAnimator.Play("Idle");
            GameAnalytics.NewDesignEvent("Quests_Tutorial_Close_Button_Clicked");
            Flurry.Instance.LogEvent("Quests_Tutorial_Close_Button_Clicked");
        }

        /// <summary>
        /// Shows the hint over the blocker; the blocker is only hidden when the hint is accepted.
        /// </summary>
        private void OpenQuestsWindowButtonOnClick()
        {
            _openQuestsWindowButton.onClick.RemoveListener(OpenQuestsWindowButtonOnClick);
            RemoveObjectHighlight(_openQuestsWindowButton.transform);
            _questsHintContainer.SetActive(true);
            _questsHintAcceptButton.onClick.AddListener(QuestsHintAcceptButtonOnClick);
            GameAnalytics.NewDesignEvent("Quests_Tutorial_Hint_Button_Highlighted");
        }

        /// <summary>
        /// Moves to QuestsInProgress, which waits until a quest is complete before its next
        /// highlight.
        /// </summary>
        private void QuestsHintAcceptButtonOnClick()
        {
            _questsHintAcceptButton.onClick.RemoveListener(QuestsHintAcceptButtonOnClick);
            GameData.TutorialStage = TutorialStage.QuestsInProgress;
            HideBlocker();
            _questsHintContainer.SetActive(false);
            GameAnalytics.NewDesignEvent("Quests_Tutorial_Hint_Button_Clicked");
        }

        /// <summary>
        /// Locks the helmets screen's scroll view and its three buttons, and hides the blocker
        /// until the screen reports it has zoomed in.
        /// </summary>
        private void HelmetsButtonOnClick()
        {
            _helmetsButton.onClick.RemoveListener(HelmetsButtonOnClick);
            RemoveObjectHighlight(_helmetsButton.transform);
            _helmetsScrollRect.enabled = false;
            HideBlocker();
            _closeHelmetsScreenButton.interactable = _buyHelmetButton.interactable = _useHelmetButton.interactable = false;
            LevelController.ZoomedIn += LevelControllerOnZoomedIn;
            GameAnalytics.NewDesignEvent("Helmets_Tutorial_Open_Button_Clicked");
            Flurry.Instance.LogEvent("Helmets_Tutorial_Open_Button_Clicked");
        }

        private void LevelControllerOnZoomedIn()
        {
            LevelController.ZoomedIn -= LevelControllerOnZoomedIn;
            // If the tutorial chest's character is not unlocked, the controls are unlocked and the
            // step stops, leaving the stage at Helmets.
            if (!GameData.Characters.IsUnlocked(GameData.Tutorial.TutorialChestCharacterId))
            {
                _useHelmetButton.interactable = _helmetsScrollRect.enabled = _closeHelmetsScreenButton.interactable = _buyHelmetButton.interactable = true;
                return;
            }
            MonoSingleton<CoroutinesHolder>.Instance.AfterNewAnimationComplete(_helmetsScreenAnimator, () =>
            {
                ShowBlocker();
                _useHelmetButton.interactable = _helmetsScrollRect.enabled = _closeHelmetsScreenButton.interactable = _buyHelmetButton.interactable = true;
                MonoSingleton<GameController>.Instance.UIController.CenterArmorWindowOnHelmet(GameData.Tutorial.TutorialChestCharacterId);
                // The button is picked by position: the character's index in
                // GameSettings.CharactersList selects the element of ArmorWindowHelmets. For
                // example, index 3 takes the fourth helmet button.
                _highlightedHelmetButton = MonoSingleton<GameController>.Instance.UIController.ArmorWindowHelmets.ElementAt(GameSettings.CharactersList.FindIndex(c => c.Id == GameData.Tutorial.TutorialChestCharacterId)).GetComponent<Button>();
                var animator = _highlightedHelmetButton.GetComponent<Animator>();
                if (animator != null)
                {
                    // The helmet button's Animator stays off while it is lifted and is turned back
                    // on in UseHelmetButtonOnClick.
                    animator.enabled = false;
                }
                _highlightedHelmetButton.onClick.AddListener(OnHelmetSelected);
                FakeGameObjectPosition(_highlightedHelmetButton.gameObject);
                HighlightObject(_highlightedHelmetButton.transform);
                GameAnalytics.NewDesignEvent("Helmets_Tutorial_Helmet_Highlighted");
                Flurry.Instance.LogEvent("Helmets_Tutorial_Helmet_Highlighted");
            });
        }

        /// <summary>
        /// After the helmet is chosen, its button goes back into the list and the highlight passes
        /// to the use button.
        /// </summary>
        private void OnHelmetSelected()
        {
            _highlightedHelmetButton.onClick.RemoveListener(OnHelmetSelected);
            RemoveObjectHighlight(_highlightedHelmetButton.transform);
            StopFakingPosition(_highlightedHelmetButton.gameObject);
            _useHelmetButton.onClick.AddListener(UseHelmetButtonOnClick);
            HighlightObject(_useHelmetButton.transform);
            GameAnalytics.NewDesignEvent("Helmets_Tutorial_Use_Helmet_Button_Highlighted");
            Flurry.Instance.LogEvent("Helmets_Tutorial_Use_Helmet_Button_Highlighted");
        }

        /// <summary>
        /// Last helmets step: restores the helmet button's Animator, hides the blocker and clears
        /// the stage.
        /// </summary>
        private void UseHelmetButtonOnClick()
        {
            _useHelmetButton.onClick.RemoveListener(UseHelmetButtonOnClick);
            RemoveObjectHighlight(_useHelmetButton.transform);
            var animator = _highlightedHelmetButton.GetComponent<Animator>();
            if (animator != null)
            {
                animator.enabled = true;
            }
            HideBlocker();
            GameData.TutorialStage = TutorialStage.None;
            GameAnalytics.NewDesignEvent("Helmets_Tutorial_Use_Helmet_Button_Click");
            Flurry.Instance.LogEvent("Helmets_Tutorial_Use_Helmet_Button_Click");
        }

        /// <summary>
        /// The main blocker is swapped for the shop's own overlay, so IsBlockerShown stays true
        /// while the player is guided to the king reward.
        /// </summary>
        private void ShopButtonOnClick()
        {
            _shopButton.onClick.RemoveListener(ShopButtonOnClick);
            RemoveObjectHighlight(_shopButton.transform);
            _shopScrollRect.enabled = false;
            _shopScrollRect.verticalNormalizedPosition = 1;
            HideBlocker();
            _shopBlocker.Show();
            IsBlockerShown = true;
            _shopBlocker.Animator.Play("ShopBlockerAppearance");
            _kingRewardButton.Click += KingRewardButtonOnClick;
            GameAnalytics.NewDesignEvent("Shop_Tutorial_Open_Button_Clicked");
            Flurry.Instance.LogEvent("Shop_Tutorial_Open_Button_Clicked");
        }

        /// <summary>
        /// Stores KingsShopComplete, a stage the chooser treats as idle, then drops the shop
        /// overlay and waits for the reward window.
        /// </summary>
        private void KingRewardButtonOnClick(ButtonComponent buttonComponent)
        {
            _kingRewardButton.Click -= KingRewardButtonOnClick;
            _rewardWindowCloseButton.onClick.AddListener(KingRewardWindowCloseButtonOnClick);
            GameData.TutorialStage = TutorialStage.KingsShopComplete;
            _shopBlocker.Hide(true);
            IsBlockerShown = false;
            _shopScrollRect.enabled = true;
            RewardWindow.RewardReceived += KingsRewardWindowOnRewardReceived;
            GameAnalytics.NewDesignEvent("Shop_Tutorial_King_Reward_Opened");
            Flurry.Instance.LogEvent("Shop_Tutorial_King_Reward_Opened");
        }

        /// <summary>
        /// Only the king's chest reward window triggers the focus animation on its close button.
        /// </summary>
        private void KingsRewardWindowOnRewardReceived(System.Type type, List<RewardInformation> rewardInformations)
        {
            if (type == typeof (KingsChestWindow))
            {
                RewardWindow.RewardReceived -= KingsRewardWindowOnRewardReceived;
                _rewardWindowCloseButtonAnimator.Play("TutorialFocus");
            }
        }

        private void KingRewardWindowCloseButtonOnClick()
        {
            // Detaches again in case the window is closed before its reward event arrived.
            RewardWindow.RewardReceived -= KingsRewardWindowOnRewardReceived;
            _rewardWindowCloseButton.onClick.RemoveListener(KingRewardWindowCloseButtonOnClick);
            GameData.TutorialStage = TutorialStage.None;
            _shopCloseButton.onClick.AddListener(ShopScreenCloseButtonOnClick);
            HighlightObject(_shopCloseButton.transform);
            GameAnalytics.NewDesignEvent("Shop_Tutorial_King_Reward_Close_Button_Clicked");
            Flurry.Instance.LogEvent("Shop_Tutorial_King_Reward_Close_Button_Clicked");
        }

        /// <summary>
        /// Ends the shop tutorial and calls LaunchTutorial so the next eligible tutorial can start
        /// straight away.
        /// </summary>
        private void ShopScreenCloseButtonOnClick()
        {
            _shopCloseButton.onClick.RemoveListener(ShopScreenCloseButtonOnClick);
            RemoveObjectHighlight(_shopCloseButton.transform);
            HideBlocker();
            GameAnalytics.NewDesignEvent("Shop_Tutorial_Close_Button_Clicked");
            Flurry.Instance.LogEvent("Shop_Tutorial_Close_Button_Clicked");
            LaunchTutorial();
        }

        /// <summary>
        /// Marks the portal tutorial complete so the chooser will not pick it again.
        /// </summary>
        private void StartAdventureOnClick(ButtonComponent buttonComponent)
        {
            GameData.Tutorial.IsAdventuresPortalTutorialComplete = true;
            GameData.TutorialStage = TutorialStage.None;
            _startAdventure.Click -= StartAdventureOnClick;
            StopFakingPosition(_startAdventure.gameObject);
            RemoveObjectHighlight(_startAdventure.transform);
            HideBlocker();
        }

        /// <summary>
        /// Creates an invisible copy (CanvasGroup alpha 0) under the same parent, at the same
        /// sibling index and world position. The copy holds the control's layout slot and gives
        /// LateUpdate a target to follow. A second call for the same object is ignored.
        /// </summary>
        private void FakeGameObjectPosition(GameObject originalGameObject)
        {
            if (!_phantomButtons.ContainsKey(originalGameObject))
            {
                var clonedGameObject = Instantiate(originalGameObject);
                clonedGameObject.transform.SetParent(originalGameObject.transform.parent, false);
                clonedGameObject.transform.SetSiblingIndex(originalGameObject.transform.GetSiblingIndex());
                clonedGameObject.transform.position = originalGameObject.transform.position;
                var canvasGroup = clonedGameObject.AddComponent<CanvasGroup>();
                canvasGroup.alpha = 0f;
                _phantomButtons.Add(originalGameObject, clonedGameObject);
                enabled = true;
            }
        }

        /// <summary>
        /// Before destroying the clone, it copies the clone's size, anchors, offsets and anchored
        /// position back onto the real control, so it returns with the layout the placeholder had.
        /// Objects with no clone are ignored.
        /// </summary>
        private void StopFakingPosition(GameObject originalGameObject)
        {
            if (_phantomButtons.ContainsKey(originalGameObject))
            {
                var rectTransform = originalGameObject.GetComponent<RectTransform>();
                var cloneRectTransform = _phantomButtons[originalGameObject].GetComponent<RectTransform>();
                if (rectTransform != null && cloneRectTransform != null)
                {
                    rectTransform.sizeDelta = new Vector2(cloneRectTransform.rect.width, cloneRectTransform.rect.height);
                    rectTransform.anchorMin = cloneRectTransform.anchorMin;
                    rectTransform.anchorMax = cloneRectTransform.anchorMax;
                    rectTransform.offsetMax = cloneRectTransform.offsetMax;
                    rectTransform.offsetMin = cloneRectTransform.offsetMin;
                    rectTransform.anchoredPosition = cloneRectTransform.anchoredPosition;
                }
                Destroy(_phantomButtons[originalGameObject]);
                _phantomButtons.Remove(originalGameObject);
            }
        }

        /// <summary>
        /// Records the parent and index only the first time, then reparents with world position
        /// kept, so the control stays where it was on screen.
        /// </summary>
        private void HighlightObject(Transform obj)
        {
            if (!_previousParentInfos.ContainsKey(obj))
            {
                _previousParentInfos.Add(obj, new PreviousParentInfo { ParentTransform = obj.transform.parent, SiblingIndex = obj.transform.GetSiblingIndex()});
            }
            obj.transform.SetParent(_content, true);
        }

        /// <summary>
        /// Restores the recorded parent (keeping world position) and sibling index. The record is
        /// kept for later highlights, and transforms never highlighted are left alone.
        /// </summary>
        private void RemoveObjectHighlight(Transform obj)
        {
            if (_previousParentInfos.ContainsKey(obj))
            {
                obj.transform.SetParent(_previousParentInfos[obj].ParentTransform, true);
                obj.transform.SetSiblingIndex(_previousParentInfos[obj].SiblingIndex);
            }
        }

        private void ShowBlocker()
        {
            _blocker.Show();
            IsBlockerShown = true;
        }

        private void HideBlocker()
        {
            _blocker.Hide(true);
            IsBlockerShown = false;
        }

        /// <summary>
        /// Where a highlighted transform lived before it was moved under _content.
        /// </summary>
        private class PreviousParentInfo
        {
            public Transform ParentTransform { get; set; }
            public int SiblingIndex { get; set; }
        }
    }
}
