/*
 * Manages a fixed row of locked-chest slots. It builds the slots once from a prefab, handles slot
 * clicks and continue-button clicks, and puts newly found chests into the first empty slot.
 * Outside a game, clicking a slot opens the chest window for that slot's state. During a paused
 * game, clicking an occupied slot swaps in the encountered chest and resumes play. One shared
 * coroutine handle drives every delayed hide, so each new show or hide cancels or replaces the
 * earlier timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using UnityEngine;

namespace Assets.Scripts.UI.LockedChests
{
    public class ChestPanel : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so if several panels exist, the last one to wake is the one stored
        /// here.
        /// </summary>
        public static ChestPanel Instance;
        [SerializeField] private ChestWindow _chestWindow;
        [SerializeField] private ChestSlot _slotPrefab;
        [SerializeField] private int _slotsCount;
        [SerializeField] private RectTransform _content;
        [SerializeField] private GameObject _slotsGroup;
        [SerializeField] private Animator _slotsGroupAnimator;
        [SerializeField] private GameObject _noPlaceLabel;
        [SerializeField] private ButtonComponent _continueButton;

        /// <summary>
        /// While set, the next slot click is swallowed by SlotOnClick and the flag is cleared, and
        /// SlotOnClickPublic ignores clicks entirely.
        /// </summary>
        public bool IsForceTouched;
        
        private LockedChestRarity _encounteredChestRarity;
        private readonly List<ChestSlot> _slots = new List<ChestSlot>();
        private Action<bool> _callback;

        public IEnumerable<ChestSlot> Slots
        {
            get { return _slots; }
        }

        public int SlotsCount
        {
            get { return _slotsCount; }
        }
        
        /// <summary>
        /// Handle for the single pending delayed action; it is passed by ref so each scheduling
        /// call stores its coroutine here and a later Stop cancels whichever stage is current.
        /// </summary>
        private IEnumerator _hideCoroutinePointer;

        private void Awake()
        {
            Instance = this;
            
            // Clones made from an inactive prefab start inactive, so they don't run Awake before
            // Initialize. The prefab's own active state is restored afterwards.
            bool prevPrefabState = _slotPrefab.gameObject.activeSelf;

            _slotPrefab.gameObject.SetActive(false);
            
            for (int i = 0; i < _slotsCount; i++)
            {
                ChestSlot slot = Instantiate(_slotPrefab);
                // Passing false keeps the prefab's local layout under the content container
                // instead of preserving world position.
                slot.transform.SetParent(_content, false);
                slot.Initialize(i);
                _slots.Add(slot);
            }
            
            _slotPrefab.gameObject.SetActive(prevPrefabState);
        }

        private void OnEnable()
        {
            _continueButton.Click += ContinueButtonOnClick;
            // Awake has already filled _slots, so every slot is subscribed here; OnDisable removes
            // exactly the same handlers.
            foreach (ChestSlot slot in _slots)
            {
                slot.Click += SlotOnClick;
                slot.State.Changed += SlotStateOnChanged;
            }
        }

        private void OnDisable()
        {
            _continueButton.Click -= ContinueButtonOnClick;
            foreach (ChestSlot slot in _slots)
            {
                slot.Click -= SlotOnClick;
                slot.State.Changed -= SlotStateOnChanged;
            }
            // Disabling also resets the transient in-game UI, so a later show starts without the
            // label or the continue button.
            _noPlaceLabel.SetActive(false);
            _continueButton.Hide(true);
        }

        private void SlotStateOnChanged(ChestSlot.SlotState slotState)
        {
            // The first slot to start unlocking marks the tutorial's free chest as used. Every
            // slot then recomputes its state, not just the one that changed.
            if (slotState == ChestSlot.SlotState.UnlockInProgress && !GameData.Tutorial.IsFreeLockedChestUsed)
            {
                GameData.Tutorial.IsFreeLockedChestUsed = true;
            }
            
            foreach (ChestSlot slot in _slots)
            {
                slot.UpdateState();
            }
        }

        public void SlotOnClickPublic(ButtonComponent buttonComponent)
        {
            if (IsForceTouched)
            {
                return;
            }

            SlotOnClick(buttonComponent);

        }

        private void SlotOnClick(ButtonComponent buttonComponent)
        {
            if (IsForceTouched)
            {
                IsForceTouched = false;
                return;
            }
                
            
            // Only slots are wired to this handler; the continue button has its own.
            ChestSlot chestSlot = (ChestSlot) buttonComponent;

            if (GameController.isGameStarted)
            {
                // During a game, only a paused game with an occupied slot reacts: the encountered
                // chest overwrites that slot's chest and play resumes.
                if (GameController.IsGamePaused && chestSlot.State == ChestSlot.SlotState.Occupied)
                {
                    ContinueGame();
                    chestSlot.SetChest(_encounteredChestRarity);
                    _callback.SafeInvoke(true);
                    _callback = null;
                }
            }
            else
            {
                switch (chestSlot.State.Value)
                {
                    case ChestSlot.SlotState.Occupied:
                        _chestWindow.DisplayOccupiedState(chestSlot.Description, chestSlot.SlotIndex);
                        break;
                    case ChestSlot.SlotState.UnlockInProgress:
                        _chestWindow.DisplayUnlockInProgressState(chestSlot.Description, chestSlot.SlotIndex);
                        break;
                    // After the reward is shown, the slot is emptied so SetNewChest can fill it
                    // again.
                    case ChestSlot.SlotState.Unlocked:
                        _chestWindow.DisplayUnlockedState(chestSlot.Description);
                        chestSlot.State.Value = ChestSlot.SlotState.Empty;
                        break;
                }
            }
        }

        public ChestSlot GetSlotInProgress()
        {
            // Returns the first unlocking slot in index order, or null if there is none.
            return _slots.Find(s => s.State.Value == ChestSlot.SlotState.UnlockInProgress);
        }

        public void ShowChestsPanel()
        {
            // Stops a pending hide so it can't deactivate the group right after this show.
            CoroutinesHolder.Stop(ref _hideCoroutinePointer);
            _slotsGroup.SetActive(true);
            _slotsGroupAnimator.Play("Appearance");
        }

        public void HideChestsPanel()
        {
            _slotsGroupAnimator.Play("Hide");
            CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 1f, () => _slotsGroup.SetActive(false));
        }
        
        public void SetNewChest(LockedChestRarity rarity, Action<bool> callback)
        {
            CoroutinesHolder.Stop(ref _hideCoroutinePointer);
            
            _slotsGroup.SetActive(true);
            _slotsGroupAnimator.Play("InGameAppearance");
            // Picks the lowest-index empty slot.
            ChestSlot slot = _slots.Find(s => s.State == ChestSlot.SlotState.Empty);

            // No free slot: the label shows and the callback gets false. The hide animation starts
            // 0.5s later and the group deactivates 1s after that, 1.5s in total. When a chest is
            // placed, the same sequence runs at 1.5s and then 2.5s.
            if (slot == null)
            {
                _noPlaceLabel.SetActive(true);
                _callback = null;
                callback.SafeInvoke(false);
                // The inner AfterSeconds reuses the handle, replacing the outer entry, so one Stop
                // cancels whichever stage is waiting.
                CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 0.5f, () =>
                {
                    _slotsGroupAnimator.Play("InGameHide");
                    CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 1f, () =>
                    {
                        _slotsGroup.SetActive(false);
                        _noPlaceLabel.SetActive(false);
                    });
                });
            }
            else
            {
                _callback = null;
                callback.SafeInvoke(true);
                slot.SetChest(rarity);
                CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 1.5f, () =>
                {
                    _slotsGroupAnimator.Play("InGameHide");
                    CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 1f,
                        () => _slotsGroup.SetActive(false));
                });
            }
        }

        private void ContinueGame()
        {
            // Resets the time scale to 1 and clears the pause flag before the panel hides.
            Time.timeScale = 1;
            GameController.IsGamePaused = false;
            _slotsGroupAnimator.Play("InGameHide");
            _noPlaceLabel.SetActive(false);
            _continueButton.Hide(true);
            foreach (ChestSlot slot in _slots)
            {
                slot.UpdateState();
            }

            CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 2.5f,
                () => _slotsGroup.SetActive(false));
        }

        /// <summary>
        /// Resuming without picking a slot reports false to any pending callback.
        /// </summary>
        private void ContinueButtonOnClick(ButtonComponent buttonComponent)
        {
            ContinueGame();
            _callback.SafeInvoke(false);
            _callback = null;
        }
    }
}
