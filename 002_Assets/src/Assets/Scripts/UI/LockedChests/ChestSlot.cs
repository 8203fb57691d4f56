/*
 * Drives one locked-chest slot in the chest panel, showing it as empty, occupied, unlocking or
 * unlocked and turning taps, force touches and rewarded ads into unlock actions. The slot state is
 * an observable taken from GameData.LockedChests in Initialize, and UpdateState rebuilds every
 * visual from it. OnEnable and OnDisable pair up the subscriptions to coins, progress,
 * force-touch, ad-finished and ad-button events. Unlock timing, notifications and coin spending go
 * through the static StartUnlocking, which both the paid force-touch path and the rewarded-ad path
 * use.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Extentions.SecureTypes;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WillHero.PushNotificationsSystem;

namespace Assets.Scripts.UI.LockedChests
{
    public class ChestSlot : ButtonComponent
    {
        /// <summary>
        /// Indexed by the SlotState value cast to int, so it needs one entry per state in enum
        /// order; force-touch handling also reads entries 1 to 3.
        /// </summary>
        [SerializeField] private GameObject[] _backgrounds;
        [SerializeField] private TextLocalizator _occupiedTitle;
        [SerializeField] private TextMeshProUGUI _unlockPrice;
        [SerializeField] private GameObject _unlockPriceGroup;
        [SerializeField] private Image _chest;
        [SerializeField] private GameObject _gear;
        [SerializeField] private GameObject _flash;
        [SerializeField] private LockedChestUnlockProgress _progress;
        [SerializeField] private GameObject _instantUnlockPrice;
        [SerializeField] private GameObject _freeUnlockLabel;
        [SerializeField] private ChestSlotAdButton _adButton;
        
        /// <summary>
        /// Set when SetChest places a new chest and cleared at the end of every UpdateState call.
        /// </summary>
        private bool _isInitialSlotAppearance;
        
        public enum SlotState
        {
            Empty,
            Occupied,
            UnlockInProgress,
            Unlocked
        }
        
        /// <summary>
        /// Initialize takes this observable from GameData.LockedChests for the slot, so writes to
        /// State.Value change the saved slot state.
        /// </summary>
        public Observable<SlotState> State { get; private set; }

        public LockedChestDescription Description { get; private set; }

        public int SlotIndex { get; private set; }

        /// <summary>
        /// True when the coin shortfall is strictly between 100 and 500, no game is running, a
        /// rewarded video is ready and no slot is already unlocking. For example, a price of 600
        /// with 300 coins leaves a shortfall of 300 and qualifies, but 550 coins leaves 50 and does
        /// not.
        /// </summary>
        private bool IsStartNowByAdAvailable
        {
            get
            {
                bool existsAnotherUnlockingSlot = false;

                // Checks every slot, including this one, because only one chest may unlock at a
                // time.
                for (int i = 0; i < ChestPanel.Instance.SlotsCount; i++)
                {
                    if (GameData.LockedChests.GetChestSlotState(i).Value == SlotState.UnlockInProgress)
                    {
                        existsAnotherUnlockingSlot = true;
                        break;
                    }
                }

                return Description.UnlockPrice > GameData.Resources.Coins.Value
                    && (Description.UnlockPrice - GameData.Resources.Coins.Value) > 100
                    && (Description.UnlockPrice - GameData.Resources.Coins.Value) < 500
                    && !GameController.isGameStarted
                    && AdManager.Instance.IsRewardedVideoAdReady
                    && !existsAnotherUnlockingSlot;

            }
        }

        private void OnEnable()
        {
            // Each subscription here is removed in OnDisable, so a disabled slot stops reacting to
            // coins, ads and touches.
            GameData.Resources.Coins.Changed += CoinsOnChanged;
            _progress.Finished += ProgressOnFinished;
            InputManager.ForceTouchReceived += OnForceTouchReceived;
            AdManager.AdFinished += AdManagerOnAdFinished;
            _adButton.Click += AdButtonOnClick;
            UpdateState();
        }

        private void OnDisable()
        {
            GameData.Resources.Coins.Changed -= CoinsOnChanged;
            _progress.Finished -= ProgressOnFinished;
            InputManager.ForceTouchReceived -= OnForceTouchReceived;
            AdManager.AdFinished -= AdManagerOnAdFinished;
            _adButton.Click -= AdButtonOnClick;
            _adButton.gameObject.SetActive(false);
        }

        private void CoinsOnChanged(SecureInt32 value)
        {
            // The "Start now" ad depends on the coin balance, so it is rechecked whenever coins
            // change while the chest waits to be unlocked.
            if (State.Value == SlotState.Occupied)
            {
                _adButton.gameObject.SetActive(IsStartNowByAdAvailable);
            }
        }

        private void OnForceTouchReceived(GameObject[] touchedObjects)
        {
            // The haptic pulse fires on every force touch, even when it misses this slot.
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            if (touchedObjects.Length > 0)
            {
                foreach (GameObject touchedObject in touchedObjects)
                {
                    // Matches the slot itself or the backgrounds for the Occupied,
                    // UnlockInProgress and Unlocked states; an empty slot ignores force touch.
                    if (touchedObject == gameObject
                        || touchedObject == _backgrounds[1]
                        || touchedObject == _backgrounds[2]
                        || touchedObject == _backgrounds[3])
                    {
                        switch (State.Value)
                        {
                            case SlotState.Occupied:
                                // With no other chest unlocking, a force touch starts the unlock
                                // straight away; otherwise it acts like a normal click on the
                                // panel.
                                if (ChestPanel.Instance.GetSlotInProgress() == null)
                                {
                                    ForceTouchUnlockStart();
                                    ChestPanel.Instance.IsForceTouched = true;
                                }
                                else
                                {
                                    ChestPanel.Instance.SlotOnClickPublic(this);
                                }

                                break;
                            case SlotState.UnlockInProgress:
                                ChestPanel.Instance.SlotOnClickPublic(this);
                                break;
                            case SlotState.Unlocked:
                                ChestPanel.Instance.SlotOnClickPublic(this);
                                break;
                        }
                    }
                }
            }
        }
        
        private void ForceTouchUnlockStart()
        {
            // Free tutorial unlocks skip payment. Otherwise, when coins are short, the shortage
            // screen opens and the unlock does not start.
            if (!GameData.Tutorial.IsFreeUnlockAvailable(Description.Type))
            {
                if (Description.UnlockPrice > GameData.Resources.Coins.Value)
                {
                    NotEnoughCrownsScreen.Instance.Appear(ResourceType.Coins);
                    return;
                }
                
                GameData.Resources.Coins.Value -= Description.UnlockPrice;
                // Copies the new balance into GameController so both coin values stay equal.
                GameController.Coins = GameData.Resources.Coins.Value;
            }
            
            StartUnlocking(SlotIndex, Description);
        }
        
        private void ProgressOnFinished()
        {
            PlayFlash();
            State.Value = SlotState.Unlocked;
        }

        /// <summary>
        /// Rebuilds every visual from the current State: one background is shown, the ad button is
        /// hidden first, and each branch turns on only what that state needs.
        /// </summary>
        public void UpdateState()
        {
            for (int i = 0; i < _backgrounds.Length; i++)
            {
                _backgrounds[i].SetActive(i == (int) State.Value);
            }

            _adButton.gameObject.SetActive(false);

            switch (State.Value)
            {
                case SlotState.Empty:
                    _progress.gameObject.SetActive(false);
                    _chest.gameObject.SetActive(false);
                    _unlockPriceGroup.gameObject.SetActive(false);
                    _freeUnlockLabel.gameObject.SetActive(false);
                    _instantUnlockPrice.SetActive(false);
                    _gear.SetActive(false);
                    IsInteractable = false;
                    break;
                case SlotState.Occupied:
                    // The chest sprite appears only once the flash has ended, 0.2 seconds later,
                    // so the flash covers the swap.
                    PlayFlash(() =>
                    {
                        _chest.sprite = Description.ChestSprite;
                        _chest.gameObject.SetActive(true);
                        if (_isInitialSlotAppearance)
                        {
                            _chest.GetComponent<Animator>().Play("Appearance");
                        }
                    });
                    IsInteractable = true;
                    _progress.gameObject.SetActive(false);
                    // The price shows only outside gameplay and only when the unlock is not free,
                    // and the free label shows in the opposite case.
                    _unlockPriceGroup.gameObject.SetActive(!GameController.isGameStarted && !GameData.Tutorial.IsFreeUnlockAvailable(Description.Type));
                    _freeUnlockLabel.gameObject.SetActive(GameData.Tutorial.IsFreeUnlockAvailable(Description.Type));
                    _instantUnlockPrice.SetActive(false);
                    _gear.SetActive(false);
                    _occupiedTitle.gameObject.SetActive(GameController.IsGamePaused || !GameController.isGameStarted);
                    // While paused the title offers "Replace", otherwise "Unlock".
                    _occupiedTitle.SetLocalizationKey(GameController.IsGamePaused ? "Replace" : "Unlock");
                    _unlockPrice.text = Description.UnlockPrice.ToString();
                    if (IsStartNowByAdAvailable)
                    {
                        _adButton.gameObject.SetActive(true);
                        _adButton.SetTextLable("Start now");
                    }
                    break;
                case SlotState.UnlockInProgress:
                    IsInteractable = true;
                    _progress.gameObject.SetActive(true);
                    _chest.gameObject.SetActive(true);
                    _unlockPriceGroup.gameObject.SetActive(false);
                    _freeUnlockLabel.gameObject.SetActive(false);
                    _instantUnlockPrice.SetActive(true);
                    _gear.SetActive(true);
                    // The "Finish now" ad is offered only for unlock times strictly between 40 and
                    // 300 seconds, outside gameplay, and when a rewarded video is ready.
                    if (Description.UnlockTime < 300 && Description.UnlockTime > 40 
                                                     && !GameController.isGameStarted && AdManager.Instance.IsRewardedVideoAdReady)
                    {
                        _adButton.gameObject.SetActive(true);
                        _adButton.SetTextLable("Finish now");
                    }
                    // The progress bar counts down to the saved unlock time for this slot.
                    _progress.Activate(GameData.LockedChests.GetUnlockDateTime(SlotIndex), Description.UnlockTime);
                    break;
                case SlotState.Unlocked:
                    _adButton.gameObject.SetActive(false);
                    IsInteractable = true;
                    _progress.gameObject.SetActive(false);
                    _chest.gameObject.SetActive(true);
                    _unlockPriceGroup.gameObject.SetActive(false);
                    _freeUnlockLabel.gameObject.SetActive(false);
                    _instantUnlockPrice.SetActive(false);
                    _gear.SetActive(false);
                    break;
            }

            _isInitialSlotAppearance = false;
        }

        public void Initialize(int slotIndex)
        {
            SlotIndex = slotIndex;
            State = GameData.LockedChests.GetChestSlotState(slotIndex);
            // Empty slots have no stored rarity, so Description is loaded only for non-empty ones.
            if (State != SlotState.Empty)
            {
                Description = SingletonResourcesAsset<LockedChestsDescriptions>.Instance[
                    GameData.LockedChests.GetLockedChestRarityBySlotIndex(slotIndex)];
            
                _chest.sprite = Description.ChestSprite;
            }
            
            UpdateState();
            gameObject.SetActive(true);
        }

        public void SetChest(LockedChestRarity rarity)
        {
            // Records when a chest of this rarity was last given out, then stores the rarity for
            // this slot.
            GameData.LockedChests.SetPreviousSpawnDateTime(rarity, UnbiasedTime.Instance.Now());
            GameData.LockedChests.SetLockedChestRarityBySlotIndex(SlotIndex, rarity);
            // Description is set before the state changes, because the Occupied branch of
            // UpdateState reads it.
            Description = SingletonResourcesAsset<LockedChestsDescriptions>.Instance[rarity];
            
            State.Value = SlotState.Occupied;
            
            _occupiedTitle.gameObject.SetActive(true);
            _occupiedTitle.SetLocalizationKey(Description.TitleShort);
            // Flags the next UpdateState as the chest's first appearance in this slot.
            _isInitialSlotAppearance = true;

            UiAudioManager.Instance.PlayOpenChestSound();
        }

        /// <summary>
        /// Shows the flash and plays its animation, then after 0.2 seconds hides it and runs the
        /// optional callback.
        /// </summary>
        private void PlayFlash(System.Action afterFlashFinishedCallback = null)
        {
            _flash.SetActive(true);
            _flash.GetComponent<Animator>().Play("Flash");
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.2f, () =>
            {
                _flash.SetActive(false);
                afterFlashFinishedCallback.SafeInvoke();
            });
        }
                
        private void AdButtonOnClick(ButtonComponent buttonComponent)
        {
            // The slot index goes into the tag so that each slot, though all of them listen to the
            // same static AdFinished event, can tell which ad is its own. For example, slot 2 uses
            // "ChestUnlockingStartNow2".
            string tag = "ChestUnlockingStartNow" + SlotIndex;
            if (State.Value == SlotState.UnlockInProgress)
            {
                tag = "ChestUnlockingFinishNow" + SlotIndex;
            }
            AdManager.Instance.ShowRewardedAd(tag,
                result =>
                {
                    if (result)
                    {
                        // The button hides only when the ad reports success.
                        _adButton.Hide(true);
                    }
                });
        }

        private void AdManagerOnAdFinished(string adTag)
        {
            // "Finish now" cancels the pending notification and marks the chest unlocked at once.
            if (adTag == "ChestUnlockingFinishNow" + SlotIndex)
            {
                MonoSingleton<PushNotifications>.Instance.CancelLockedChestNotification(SlotIndex);
                GameData.LockedChests.GetChestSlotState(SlotIndex).Value = SlotState.Unlocked;
            }
            else if (adTag == "ChestUnlockingStartNow" + SlotIndex)
            {
                // "Start now" spends the whole coin balance, setting it to zero, in place of the
                // full price.
                GameData.Resources.Coins.Value -= GameData.Resources.Coins.Value;
                GameController.Coins = GameData.Resources.Coins.Value;
                StartUnlocking(SlotIndex, Description);
            }
            // Every slot refreshes after any chest-unlock ad, because whether another slot may
            // offer an ad depends on whether some slot is unlocking.
            if (adTag.StartsWith("ChestUnlockingStartNow") || adTag.StartsWith("ChestUnlockingFinishNow"))
            {
                UpdateState();
            }
        }

        /// <summary>
        /// Saves the finish time as the unbiased current time plus UnlockTime seconds, then marks
        /// the slot as unlocking. A notification is scheduled for every chest type except Tutorial.
        /// </summary>
        public static void StartUnlocking(int slotIndex, LockedChestDescription description)
        {
            GameData.LockedChests.SetUnlockDateTime(slotIndex,
                UnbiasedTime.Instance.Now().AddSeconds(description.UnlockTime));
            GameData.LockedChests.GetChestSlotState(slotIndex).Value = SlotState.UnlockInProgress;
            if (description.Type != LockedChestRarity.Tutorial)
            {
                MonoSingleton<PushNotifications>.Instance.TryScheduleLockedChestNotification(slotIndex);
            }
        }
    }
}
