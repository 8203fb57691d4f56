/*
 * Drives the popup for one locked-chest slot in three views: occupied (contents, price, unlock
 * time, unlock/discard/close), unlocking (live countdown with a crown-priced finish-now button)
 * and opened (a helmet reward plus flying star elements). Each Display method stores the slot
 * index and description, queues staggered reveals through CoroutinesHolder delays, then activates
 * the object at once. Button handlers spend coins or crowns, change the slot state in
 * GameData.LockedChests and call Hide. Hide resets every element and credits stars for any
 * elements still in flight. When the countdown ends, the window hides and reopens itself in the
 * opened view, then empties the slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Localization;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Effects;
using Assets.Scripts.UI.Windows.RewardWindows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WillHero.PushNotificationsSystem;

namespace Assets.Scripts.UI.LockedChests {
    public class ChestWindow : MonoBehaviour {
        [SerializeField] private TextLocalizator _mainTitle;
        [SerializeField] private TextMeshProUGUI _yourRewardTitle;
        [SerializeField] private ResourceLabel _starsRewardLabel;
        [SerializeField] private HelmetView _rewardHelmetView;

        [SerializeField] private Image _chest;
        [SerializeField] private HelmetsRow _helmetsRow;
        [SerializeField] private RectTransform _starsSpawnRect;

        [SerializeField] private ButtonComponent _unlockButton;
        [SerializeField] private ButtonComponent _closeButton;
        [SerializeField] private ButtonComponent _equipButton;
        [SerializeField] private ButtonComponent _discardButton;
        
        [SerializeField] private GameObject _hint;

        [SerializeField] private TextMeshProUGUI _starsCountLabel;
        [SerializeField] private GameObject _unlockPriceContainer;
        [SerializeField] private TextMeshProUGUI _unlockPrice;
        [SerializeField] private TextMeshProUGUI _unlockTime;
        [SerializeField] private GameObject _timeToUnlockContainer;
        
        [SerializeField] private LockedChestUnlockProgress _progress;
        [SerializeField] private ButtonComponent _finishNowButton;

        [SerializeField] private float _starsSpawnDelay;
        [SerializeField] private float _helmetSpawnDelay;
        [SerializeField] private float _helmetExcchangeDelay;
        [SerializeField] private GameObject _weaponsContainer;
        [SerializeField] private Image[] _weaponIcons;

        [SerializeField] private BackButtonHandler _backButtonHandler;

        [SerializeField] private GameObject _cartoonLight;

        [SerializeField] private ParallelChestUnlockWindow _parallelChestsUnlockWindow;

        private LockedChestDescription _description;
        /// <summary>
        /// Handle for the delayed reveal of the first star batch; Hide stops it through this
        /// reference so a pending reveal cannot fire after the window closes.
        /// </summary>
        private IEnumerator _firstResourcesBatchPointer;
        private IEnumerator _secondResourcesBatchPointer;
        private int _slotIndex;
        /// <summary>
        /// Holds the chest type only after an opening that granted a new helmet; OnDisable resets
        /// it to null.
        /// </summary>
        private LockedChestRarity? _openedChestRarity;

        /// <summary>
        /// Star elements that have been spawned but have not yet arrived. Hide adds their amounts
        /// straight to the stars balance and destroys them, so closing early does not lose the
        /// reward.
        /// </summary>
        private readonly List<ResourceElement> _spawnedResourceElements = new List<ResourceElement>();

        private void Awake() {
            // The back button goes through the same full cleanup as the close button.
            _backButtonHandler.CloseMethod = Hide;
        }

        private void OnEnable() {
            _unlockButton.Click += UnlockButtonOnClick;
            _closeButton.Click += CloseButtonOnClick;
            _equipButton.Click += EquipButtonOnClick;
            _finishNowButton.Click += FinishNowButtonOnClick;
            _discardButton.Click += DiscardButtonOnClick;
            _parallelChestsUnlockWindow.ParallelUnlockBecameAvailable+=OnParallelUnlockBecameAvailable;
        }

        private void OnDisable() {
            _openedChestRarity = null;
            _unlockButton.Click -= UnlockButtonOnClick;
            _closeButton.Click -= CloseButtonOnClick;
            _equipButton.Click -= EquipButtonOnClick;
            _finishNowButton.Click -= FinishNowButtonOnClick;
            _discardButton.Click -= DiscardButtonOnClick;
            // Finished is subscribed in DisplayUnlockInProgressState rather than in OnEnable, so
            // removing it here stops a hidden window from reacting to a countdown end.
            _progress.Finished -= ProgressOnFinished;
            _parallelChestsUnlockWindow.ParallelUnlockBecameAvailable-=OnParallelUnlockBecameAvailable;
        }

        private void DiscardButtonOnClick(ButtonComponent buttonComponent) {
            Hide();
            // Discarding empties the slot with no reward and no refund.
            GameData.LockedChests.GetChestSlotState(_slotIndex).Value = ChestSlot.SlotState.Empty;
        }

        /// <summary>
        /// Runs when the countdown ends and from finish-now. Unsubscribing first keeps a second
        /// Finished from reopening the window. Hide clears the countdown view, and
        /// DisplayUnlockedState reuses the stored _description to reactivate the window. The slot
        /// is emptied only after the reward is granted.
        /// </summary>
        private void ProgressOnFinished() {
            _progress.Finished -= ProgressOnFinished;
            Hide();
            DisplayUnlockedState(_description);
            GameData.LockedChests.GetChestSlotState(_slotIndex).Value = ChestSlot.SlotState.Empty;
        }

        private void FinishNowButtonOnClick(ButtonComponent buttonComponent) {
            // The price is recomputed every frame by the progress bar, at one crown per started
            // ten minutes left.
            if (_progress.Price > GameData.Resources.Crowns.Value) {
                NotEnoughCrownsScreen.Instance.Appear(ResourceType.Crowns);
                return;
            }

            GameData.Resources.Crowns.Value -= _progress.Price;
            ProgressOnFinished();
            // The chest has opened early, so the scheduled notification for this slot is
            // withdrawn.
            PushNotifications.Instance.CancelLockedChestNotification(_slotIndex);
        }

        private void UnlockButtonOnClick(ButtonComponent buttonComponent) {
            // A tutorial free unlock skips both the coin check and the one-chest-at-a-time rule.
            if (GameData.Tutorial.IsFreeUnlockAvailable(_description.Type)) {
                Hide();
                ChestSlot.StartUnlocking(_slotIndex, _description);
            } else {
                if (_description.UnlockPrice > GameData.Resources.Coins.Value) {
                    NotEnoughCrownsScreen.Instance.Appear(ResourceType.Coins);
                    return;
                }

                // Only one slot may unlock at a time. If any slot is already in progress, the
                // parallel-unlock window opens and no coins are taken yet; the charge happens
                // later in OnParallelUnlockBecameAvailable.
                bool chestInProgress = false;

                for (int i = 0; i < ChestPanel.Instance.SlotsCount; i++) {
                    if (GameData.LockedChests.GetChestSlotState(i).Value ==
                        ChestSlot.SlotState.UnlockInProgress) {
                        chestInProgress = true;
                        break;
                    }
                }

                if (chestInProgress) {
                    _parallelChestsUnlockWindow.Show();
                }
                else {
                    GameData.Resources.Coins.Value -= _description.UnlockPrice;
                    // After the deduction, the new balance is mirrored into GameController.Coins.
                    GameController.Coins = GameData.Resources.Coins.Value;
                    Hide();
                    ChestSlot.StartUnlocking(_slotIndex, _description);
                }
            }
        }

        /// <summary>
        /// Raised by the parallel-unlock window. It performs the coin charge and unlock start that
        /// UnlockButtonOnClick held back while another slot was busy.
        /// </summary>
        private void OnParallelUnlockBecameAvailable() {
            GameData.Resources.Coins.Value -= _description.UnlockPrice;
            GameController.Coins = GameData.Resources.Coins.Value;
            Hide();
            ChestSlot.StartUnlocking(_slotIndex, _description);
        }

        private void CloseButtonOnClick(ButtonComponent buttonComponent) {
            Hide();
        }

        private void EquipButtonOnClick(ButtonComponent buttonComponent) {
            // The equip button is shown only after an opening that granted a new helmet, outside
            // the Helmets tutorial stage.
            MonoSingleton<GameController>.Instance.ItemsManager.EquipLast();
            Hide();
            MonoSingleton<GameController>.Instance.SetHero();
        }

        /// <summary>
        /// The reveals are staggered: the chest at 0.1 s, the details at 0.4 s and the buttons at
        /// 0.5 s, all measured from this call. The lambdas read the _description field rather than
        /// the parameter, so another Display call made before they fire changes what they show.
        /// </summary>
        public void DisplayOccupiedState(LockedChestDescription description, int slotIndex) {
            _slotIndex = slotIndex;
            _description = description;

            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.1f, () => {
                _chest.sprite = _description.ChestSprite;
                _chest.gameObject.SetActive(true);
            });
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.4f, () => {
                _mainTitle.SetLocalizationKey(_description.Title);
                _mainTitle.gameObject.SetActive(true);

                _hint.SetActive(true);

                _starsCountLabel.text = _description.StarsCount.ToString();
                _helmetsRow.SetCharacters(_description.Helmets);
                _helmetsRow.Show();

                // The price is hidden when a tutorial free unlock applies, matching the free
                // branch in UnlockButtonOnClick.
                _unlockPriceContainer.SetActive(!GameData.Tutorial.IsFreeUnlockAvailable(_description.Type));
                _unlockPrice.text = _description.UnlockPrice.ToString();

                // With 60 minutes or more, the text shows whole hours and minutes; otherwise it
                // shows minutes and seconds. For example, 5400 s gives "1 h. 30 m." and 90 s gives
                // "1 m. 30 s.". TotalHours includes days, so 90000 s gives "25 h. 0 m.".
                TimeSpan ts = TimeSpan.FromSeconds(_description.UnlockTime);
                _unlockTime.text = ts.TotalMinutes >= 60
                    ? $"{(int)ts.TotalHours} {LocalizationText.GetText("h.")} {ts.Minutes} {LocalizationText.GetText("m.")}"
                    : $"{ts.Minutes} {LocalizationText.GetText("m.")} {ts.Seconds} {LocalizationText.GetText("s.")}";

                _timeToUnlockContainer.SetActive(true);
            });
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.5f, () => {
                _unlockButton.Show();
                _discardButton.Show();
                _closeButton.Show();
            });
            gameObject.SetActive(true);
        }

        public void DisplayUnlockInProgressState(LockedChestDescription description, int slotIndex) {
            _slotIndex = slotIndex;
            _description = description;

            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.1f, () => {
                _chest.sprite = _description.ChestSprite;
                _chest.gameObject.SetActive(true);
            });
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.4f, () => {
                _mainTitle.SetLocalizationKey(_description.Title);
                _mainTitle.gameObject.SetActive(true);

                _hint.SetActive(true);

                _starsCountLabel.text = _description.StarsCount.ToString();
                _helmetsRow.SetCharacters(_description.Helmets);
                _helmetsRow.Show();

                _progress.gameObject.SetActive(true);
                // The end time stored for this slot sets the countdown target, and the full
                // UnlockTime sets the scale of the fill bar. Activate runs one Update straight
                // away, so a timer that has already expired raises Finished here.
                _progress.Activate(GameData.LockedChests.GetUnlockDateTime(_slotIndex), description.UnlockTime);
            });
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.5f, () => {
                _finishNowButton.Show();
                _closeButton.Show();
            });

            // Subscribed before the 0.4 s activation, so an immediate expiry inside Activate still
            // reaches ProgressOnFinished.
            _progress.Finished += ProgressOnFinished;

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Picks the reward helmet: tutorial chests try for one the player lacks, while other
        /// chests draw a random one. This method does not set _slotIndex; emptying the slot is left
        /// to the caller.
        /// </summary>
        public void DisplayUnlockedState(LockedChestDescription description) {
            _description = description;

            var newHero = _description.Type == LockedChestRarity.Tutorial
                ? _description.TryGetNewHelmet()
                : _description.GetRandomHelmet();
            // A helmet counts as new only if GameData.Characters does not already list it as
            // collected. Only a new helmet is granted through GiveArmor and shows its weapons.
            bool isNewHelmet = !GameData.Characters.IsCollected(newHero.Id, false);
            
            if (GameData.TutorialStage == Tutorial.TutorialStage.LockedChestInProgress) {
                GameData.Tutorial.TutorialChestCharacterId = newHero.Id;
            }
            
            if (isNewHelmet) {
                MonoSingleton<GameController>.Instance.ItemsManager.GiveArmor(newHero.Id, false, "LockedChest");

                int weaponIconIndex = 0;

                foreach (Weapon weapon in newHero.AvailableWeapons) {
                    // Icons are filled in order, so _weaponIcons must hold at least as many
                    // entries as the helmet has weapons.
                    _weaponIcons[weaponIconIndex++].sprite = weapon.WeaponPaletteIcon;
                }
            }

            _rewardHelmetView.SetCharacter(newHero, true);

            _yourRewardTitle.gameObject.SetActive(true);
            _starsRewardLabel.gameObject.SetActive(true);

            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.1f, () => {
                _chest.sprite = _description.ChestSprite;
                _chest.gameObject.SetActive(true);
            });

            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.5f, () => {
                _chest.GetComponent<Animator>().Play(_description.OpenAnimation);
            });

            // The first star batch pays StarsCount and appears after _starsSpawnDelay.
            SpawnResourcesWithDelay(_starsSpawnDelay, ref _firstResourcesBatchPointer);
            
            // After _helmetSpawnDelay, the chest plays HideChest and is deactivated 0.3 s later,
            // while the helmet view, close button and, for a new helmet, the weapons panel appear.
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_helmetSpawnDelay, () => {
                MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.1f, () => {
                    _chest.GetComponent<Animator>().Play("HideChest");
                    MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.2f, () => { _chest.gameObject.SetActive(false); });
                });
                _rewardHelmetView.Show();
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Success);
                _closeButton.Show();
                _weaponsContainer.gameObject.SetActive(isNewHelmet);
                if (isNewHelmet) {
                    if (GameData.TutorialStage != Tutorial.TutorialStage.Helmets) {
                        _equipButton.Show();
                    }
                    UiAudioManager.Instance.PlayNewHelmSound();
                    MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.2f, () => { _cartoonLight.gameObject.SetActive(true); });
                }
                else {
                    _equipButton.Hide();
                }
                UiAudioManager.Instance.PlayOpenChestSound();
            });

            if (isNewHelmet) {
                _openedChestRarity = _description.Type;
            }
            else {
                // An already-owned helmet is exchanged for a second batch of StarsCount stars
                // after _helmetExcchangeDelay. When that batch appears, it hides the helmet view
                // again.
                SpawnResourcesWithDelay(_helmetExcchangeDelay, ref _secondResourcesBatchPointer);
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Creates the star elements at once but keeps them inactive and tracked in the list. After
        /// the delay it activates them, subscribes to Arrived and hides the reward helmet view. The
        /// ref pointer lets Hide cancel a batch that has not appeared yet.
        /// </summary>
        private void SpawnResourcesWithDelay(float delay, ref IEnumerator pointer) {
            var resourceElements =
                ResourcesSpawner.SpawnResourceElements(ResourceType.Stars, _description.StarsCount, 1,
                    _starsSpawnRect);

            foreach (var resourceElement in resourceElements) {
                _spawnedResourceElements.Add(resourceElement);
                resourceElement.gameObject.SetActive(false);
            }
            
            CoroutinesHolder.AfterSeconds(ref pointer, delay, () => { 
                UiAudioManager.Instance.PlayKingChest();
                _rewardHelmetView.Hide();
                foreach (ResourceElement resourceElement in resourceElements) {
                    resourceElement.gameObject.SetActive(true);
                    resourceElement.Arrived += ResourceElementOnArrived;
                }
            });
        }

        private void ResourceElementOnArrived(ResourceElement resourceElement, int amount) {
            // Removing the arrived element from the list means Hide will not add its amount to the
            // stars balance a second time.
            resourceElement.Arrived -= ResourceElementOnArrived;
            _spawnedResourceElements.Remove(resourceElement);
            _starsRewardLabel.Value += amount;
        }

        /// <summary>
        /// Resets every view element and stops both pending star batches. Elements still in the
        /// list, whether never revealed or still flying, have their amounts added to the stars
        /// balance before they are destroyed. Deactivating the object then triggers OnDisable,
        /// which drops every subscription.
        /// </summary>
        public void Hide() {
            _helmetsRow.Hide();
            _chest.gameObject.SetActive(false);
            _timeToUnlockContainer.SetActive(false);
            _hint.SetActive(false);
            _progress.gameObject.SetActive(false);
            _finishNowButton.Hide();
            _unlockButton.Hide();
            _discardButton.Hide();
            _closeButton.Hide();
            _mainTitle.gameObject.SetActive(false);
            _equipButton.Hide();

            _yourRewardTitle.gameObject.SetActive(false);
            _starsRewardLabel.gameObject.SetActive(false);
            _rewardHelmetView.Hide(true);
            _rewardHelmetView.gameObject.SetActive(false);
            _starsRewardLabel.Value = 0;
            _weaponsContainer.SetActive(false);
            CoroutinesHolder.Stop(ref _firstResourcesBatchPointer);
            CoroutinesHolder.Stop(ref _secondResourcesBatchPointer);;
            
            foreach (var element in _spawnedResourceElements) {
                element.Arrived -= ResourceElementOnArrived;
                GameData.Resources.Stars.Value += element.ResourceAmount;
                Destroy(element.gameObject);
            }
            
            _spawnedResourceElements.Clear();

            UiAudioManager.Instance.PlayWindowDisappear();

            gameObject.SetActive(false);
        }
    }
}
