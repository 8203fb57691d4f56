/*
 * Holds designer-set tuning values in one asset and exposes them as static getters that read
 * through Instance, so callers never hold the asset themselves. The second half keeps player
 * counters and flags in the PlayerPrefs wrapper from this namespace rather than Unity's class
 * directly. Three counters are Observable objects built lazily by Saved: each loads once from its
 * key and writes back whenever Changed fires, while the other properties read or write their key
 * on every access. Writing the session count or the king chest count also marks the game progress
 * as updated, a flag that ProgressSavingManager clears after applying cloud progress.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Services
{
    /// <summary>
    /// Only the Player's counters region has instance members; IsConnectedToFacebook and
    /// FacebookPlayerData must be reached through the asset instance rather than the type.
    /// </summary>
    public class GameSettings : SingletonResourcesAsset<GameSettings>
    {
        #region Inspector-assigned fields

        /// <summary>
        /// Purchaser registers these ids as non-consumable store products and matches each
        /// purchased id against them to grant a helmet.
        /// </summary>
        [SerializeField] private List<CharacterController> _charactersList;
        /// <summary>
        /// Exposed below only as an IEnumerable, while CharactersList hands out the List itself.
        /// </summary>
        [SerializeField] private List<CharacterController> _testDriveHelmets;

        [SerializeField] private int _maxEnergyCount;
        [SerializeField] private float _energyRestorePeriod;

        [SerializeField] private int _adventuresPortalRoundAvailability;
        [SerializeField] private float _adventuresPortalInitialDelay;
        [SerializeField] private int _reviveUnlockRound;
        [SerializeField] private int _towerUnlockRound;
        [SerializeField] private int _recordButtonUnlockRound;

        /// <summary>
        /// These ad pacing values are only stored here, so their units are fixed by the code that
        /// reads them.
        /// </summary>
        [SerializeField] private int _interstitialsStartRound;
        [SerializeField] private int _interstitialsRoundsInterval;
        [SerializeField] private float _interstitialsTimeInterval;
        [SerializeField] private float _interstitialsRewardedAdTimeOffset;
        [SerializeField] private float _goldAdsPeriod;
        [SerializeField] private float _restoreEnergyAdPeriod;

        [SerializeField] private float _dailyCrownsOfferInitialOffset;
        [SerializeField] private float _dailyCrownsOfferPeriod;
        [SerializeField] private int _normalTestDriveCount;
        [SerializeField] private float _normalTestDriveTimeOffset;
        [SerializeField] private int _followersTestDriveCount;
        [SerializeField] private float _followersTestDriveTimeOffset;
        [SerializeField] private float _tempOfferTestDriveTimeOffset;
        [SerializeField] private float _tempOfferWindowDisplayTimeOffset;
        [SerializeField] private float _summerPackWindowDisplayTimeOffset;

        [SerializeField] private int _parallelChestUnlockPrice;
        [SerializeField] private int _kingsChestStartCoinsReward;

        /// <summary>
        /// The getter returns this array itself, not a copy, so writes to it change the loaded
        /// asset's values for every reader.
        /// </summary>
        [SerializeField] private int[] _towerLevelUpgradePrices;
        [SerializeField] private int _towerPowerUpgradePriceIncrement;
        [SerializeField] private float _powerSpellDamageMultiplier;
        [SerializeField] private Color _activeSpellBackgroundColor;
        [SerializeField] private Color _passiveSpellBackgroundColor;

        [SerializeField] private Material _uiDefaultMaterial;
        [SerializeField] private Material _uiGrayscaleMaterial;

        [SerializeField] private string _androidAppLink;

        #endregion

        #region Settings

        // [0] is the starting helmet, [1] the piggy-bank one.
        public static List<CharacterController> CharactersList
        {
            get { return Instance._charactersList; }
        }

        public static IEnumerable<CharacterController> TestDriveHelmets
        {
            get { return Instance._testDriveHelmets; }
        }

        public static int MaxEnergyCount
        {
            get { return Instance._maxEnergyCount; }
        }

        public static float EnergyRestorePeriod
        {
            get { return Instance._energyRestorePeriod; }
        }

        public static int AdventuresPortalRoundAvailability
        {
            get { return Instance._adventuresPortalRoundAvailability; }
        }

        public static float AdventuresPortalInitialDelay
        {
            get { return Instance._adventuresPortalInitialDelay; }
        }

        public static int ReviveUnlockRound
        {
            get { return Instance._reviveUnlockRound; }
        }

        public static int TowerUnlockRound
        {
            get { return Instance._towerUnlockRound; }
        }

        public static int RecordButtonUnlockRound
        {
            get { return Instance._recordButtonUnlockRound; }
        }

        public static int InterstitialsStartRound
        {
            get { return Instance._interstitialsStartRound; }
        }

        public static int InterstitialsRoundsInterval
        {
            get { return Instance._interstitialsRoundsInterval; }
        }

        public static float InterstitialsTimeInterval
        {
            get { return Instance._interstitialsTimeInterval; }
        }

        public static float InterstitialsRewardedAdTimeOffset
        {
            get { return Instance._interstitialsRewardedAdTimeOffset; }
        }

        public static float GoldAdsPeriod
        {
            get { return Instance._goldAdsPeriod; }
        }

        public static float RestoreEnergyAdPeriod
        {
            get { return Instance._restoreEnergyAdPeriod; }
        }

        public static float DailyCrownsOfferInitialOffset
        {
            get { return Instance._dailyCrownsOfferInitialOffset; }
        }

        public static float DailyCrownsOfferPeriod
        {
            get { return Instance._dailyCrownsOfferPeriod; }
        }

        public static int NormalTestDriveCount
        {
            get { return Instance._normalTestDriveCount; }
        }

        public static float NormalTestDriveTimeOffset
        {
            get { return Instance._normalTestDriveTimeOffset; }
        }

        public static int FollowersTestDriveCount
        {
            get { return Instance._followersTestDriveCount; }
        }

        public static float FollowersTestDriveTimeOffset
        {
            get { return Instance._followersTestDriveTimeOffset; }
        }

        public static float TempOfferTestDriveTimeOffset
        {
            get { return Instance._tempOfferTestDriveTimeOffset; }
        }

        public static float TempOfferWindowDisplayTimeOffset
        {
            get { return Instance._tempOfferWindowDisplayTimeOffset; }
        }

        public static float SummerPackWindowDisplayTimeOffset
        {
            get { return Instance._summerPackWindowDisplayTimeOffset; }
        }

        public static int ParallelChestUnlockPrice
        {
            get { return Instance._parallelChestUnlockPrice; }
        }

        public static int KingsChestStartCoinsReward
        {
            get { return Instance._kingsChestStartCoinsReward; }
        }

        public static int[] TowerLevelUpgradePrices
        {
            get { return Instance._towerLevelUpgradePrices; }
        }

        public static int TowerPowerUpgradePriceIncrement
        {
            get { return Instance._towerPowerUpgradePriceIncrement; }
        }

        public static float PowerSpellDamageMultiplier
        {
            get { return Instance._powerSpellDamageMultiplier; }
        }

        public static Color ActiveSpellBackgroundColor
        {
            get { return Instance._activeSpellBackgroundColor; }
        }

        public static Color PassiveSpellBackgroundColor
        {
            get { return Instance._passiveSpellBackgroundColor; }
        }

        public static Material UIDefaultMaterial
        {
            get { return Instance._uiDefaultMaterial; }
        }

        public static Material UIGrayscaleMaterial
        {
            get { return Instance._uiGrayscaleMaterial; }
        }

        public static string AndroidAppLink
        {
            get { return Instance._androidAppLink; }
        }

        #endregion

        #region Player's counters

        /// <summary>
        /// Cached after first access, so a later write to the same PlayerPrefs key that bypasses
        /// these objects is not seen through them.
        /// </summary>
        private static Observable<int> _kingChestsAmount;
        private static Observable<int> _adsCompleted;
        private static Observable<DateTime> _nextAdTime;

        /// <summary>
        /// Read from PlayerPrefs on every get, with 0 when the key is missing.
        /// </summary>
        public static int GameSessionsAmount
        {
            get { return PlayerPrefs.GetInt("GameSessionsAmount", 0); }
            set
            {
                PlayerPrefs.SetInt("GameSessionsAmount", value);
                // Flags local progress as changed on each write; ProgressSavingManager.Apply
                // writes here and then clears the flag at its end.
                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
            }
        }

        public static Observable<int> KingChestsAmount
        {
            get
            {
                // First access loads the stored count, or 0 if absent. Each later value raised by
                // Changed is saved and flags the progress as changed, unlike AdsCompleted and
                // NextAdTime, which only save.
                return Saved(ref _kingChestsAmount, () => PlayerPrefs.GetInt("KingChestsAmount", 0), value =>
                {
                    PlayerPrefs.SetInt("KingChestsAmount", value);
                    ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                });
            }
        }

        public static Observable<int> AdsCompleted
        {
            get { return Saved(ref _adsCompleted, () => PlayerPrefs.GetInt("AdsCompleted", 0), value => PlayerPrefs.SetInt("AdsCompleted", value)); }
        }

        public static Observable<DateTime> NextAdTime
        {
            // A missing or unreadable key gives DateTime.MinValue, which is earlier than any real
            // time.
            get { return Saved(ref _nextAdTime, () => PlayerPrefs.GetDateTime("NextAdTime", DateTime.MinValue), value => PlayerPrefs.SetDateTime("NextAdTime", value)); }
        }

        /// <summary>
        /// Not cached, unlike NextAdTime: each get parses the stored string again.
        /// </summary>
        public static DateTime NextTestDriveTime
        {
            get { return PlayerPrefs.GetDateTime("NextTestDriveTime", DateTime.MinValue); }
            set { PlayerPrefs.SetDateTime("NextTestDriveTime", value); }
        }

        public static bool IsRateButtonPressed
        {
            // A key never written reads as false.
            get { return PlayerPrefs.GetBoolean("IsRateButtonPressed"); }
            set { PlayerPrefs.SetBoolean("IsRateButtonPressed", value); }
        }

        public static bool IsFollowUsPressed
        {
            get { return PlayerPrefs.GetBoolean("IsFollowUsPressed"); }
            set { PlayerPrefs.SetBoolean("IsFollowUsPressed", value); }
        }

        public static bool DontAskForNotification
        {
            get { return PlayerPrefs.GetBoolean("DontAskForNotification"); }
            set { PlayerPrefs.SetBoolean("DontAskForNotification", value); }
        }

        public static bool IsLocalSocialAutoAuthenticationRequired
        {
            get { return PlayerPrefs.GetBoolean("IsLocalSocialAutoAuthenticationRequired"); }
            set { PlayerPrefs.SetBoolean("IsLocalSocialAutoAuthenticationRequired", value); }
        }

        /// <summary>
        /// An instance property, yet stored in PlayerPrefs, so its value outlives the asset
        /// instance.
        /// </summary>
        public bool IsConnectedToFacebook
        {
            get { return PlayerPrefs.GetBoolean("IsConnectedToFacebook"); }
            set { PlayerPrefs.SetBoolean("IsConnectedToFacebook", value); }
        }

        /// <summary>
        /// Kept only in memory on the asset; nothing here persists it.
        /// </summary>
        public FacebookPlayer FacebookPlayerData { get; set; }

        /// <summary>
        /// Creates the Observable only while the field is null, so load runs once and save is
        /// subscribed once per counter. For example, the first KingChestsAmount read with no stored
        /// key wraps 0, and later reads return that same object.
        /// </summary>
        private static Observable<T> Saved<T>(ref Observable<T> field, Func<T> load, Action<T> save)
        {
            if (field == null)
            {
                field = new Observable<T>(load());
                field.Changed += save;
            }

            return field;
        }

        #endregion

        /// <summary>
        /// Plain holder for a nickname and an avatar, with no loading logic of its own.
        /// </summary>
        public class FacebookPlayer
        {
            public string Nickname { get; set; }
            public Sprite Avatar { get; set; }
        }
    }
}
