/*
 * Keeps the game's saved state as static properties and small nested classes, all persisted
 * through Unity PlayerPrefs. Values such as currencies, highscores, tutorial flags, character
 * unlocks and some timers go through the nested Storage class, which stores each value with an MD5
 * digest and returns the caller's default when the digest no longer matches. Other values, such as
 * settings, chest slots, premium packs and follower state, go straight to PlayerPrefs or its
 * DateTime and boolean helpers. Several values are wrapped lazily in Observable objects whose
 * Changed handler writes the new value back. Many setters also raise
 * ProgressSavingSystem.GameProgress.IsGameProgressUpdated so the progress saver knows something
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DailyQuests;
using Assets.Scripts.Extentions;
using Assets.Scripts.Extentions.SecureTypes;
using Assets.Scripts.Game;
using Assets.Scripts.Player.Followers;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services.RuntimePermissions;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI.LockedChests;
using UnityEngine;
using ChestSlot = Assets.Scripts.UI.LockedChests.ChestSlot;

namespace Assets.Scripts.Services
{
    /// <summary>
    /// Static facade over PlayerPrefs; every member reads or writes storage at the time of the
    /// call, except the lazily created observables and small in-memory lists, which keep their
    /// values until the process ends.
    /// </summary>
    public static class GameData
    {
        /// <summary>
        /// The stage is stored as its integer value in hashed storage; a missing or mismatching
        /// entry reads as stage 0.
        /// </summary>
        public static TutorialStage TutorialStage
        {
            get { return (TutorialStage) Storage.GetInt("TutorialStage", 0); }
            set { Storage.Set("TutorialStage", (int) value); }
        }

        /// <summary>
        /// Setting this flag also marks game progress as updated, while IsHelmetsTutorialComplete
        /// below only writes the flag.
        /// </summary>
        public static bool IsFollowersTutorialComplete
        {
            get { return Storage.GetBoolean("IsFollowersTutorialComplete"); }

            set
            {
                Storage.Set("IsFollowersTutorialComplete", value);
                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
            }
        }

        public static bool IsQuestsTutorialComplete
        {
            get { return Storage.GetBoolean("IsQuestsTutorialComplete"); }

            set
            {
                Storage.Set("IsQuestsTutorialComplete", value);
                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
            }
        }

        public static bool IsHelmetsTutorialComplete
        {
            get { return Storage.GetBoolean("IsHelmetsTutorialComplete"); }
            set { Storage.Set("IsHelmetsTutorialComplete", value); }
        }

        /// <summary>
        /// Writes each value as base64 of [16-byte MD5 digest][value bytes] with the first and last
        /// bytes swapped, and reads it back only when the digest still matches the key and value.
        /// Any read that fails returns null, and the typed getters turn null into the caller's
        /// default.
        /// </summary>
        private static class Storage
        {
            /// <summary>
            /// Per-key cache used only when GetBoolean is called with useCachedValue; entries are
            /// created by that getter, and Set(string, bool) refreshes only keys that are already
            /// in the cache.
            /// </summary>
            private static readonly Dictionary<string, bool> _cachedBooleans = new Dictionary<string, bool>();

            /// <summary>
            /// The digest covers the reversed key bytes plus the value, so the same stored text
            /// copied under another key fails the check on read. Example: an int gives 4 value
            /// bytes, so 20 bytes are stored and base64 turns them into 28 characters.
            /// </summary>
            private static void Set(string key, byte[] byteRepresentation)
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    var hash = md5.ComputeHash(GetHashData(key, byteRepresentation));

                    var dataArray = Combine(hash, byteRepresentation);

                    // Swapping the first and last byte moves a digest byte to the end and the last
                    // value byte to the front; Get undoes it with the same swap before splitting,
                    // since swapping the same pair twice restores the array.
                    Swap(dataArray, 0, dataArray.Length - 1);

                    PlayerPrefs.SetString(key, Convert.ToBase64String(dataArray));
                }
            }

            /// <summary>
            /// Returns the raw value bytes or null when the key is absent, the text is not
            /// well-formed base64, the data is shorter than the 16-byte digest, or the digest does
            /// not match.
            /// </summary>
            private static byte[] Get(string key)
            {
                var base64String = PlayerPrefs.GetString(key, null);

                // Only strings whose length and padding fit standard base64 reach
                // Convert.FromBase64String, so malformed text yields null here instead of a
                // FormatException.
                if (!string.IsNullOrEmpty(base64String) &&
                    System.Text.RegularExpressions.Regex.IsMatch(base64String,
                        "^(?:[A-Za-z0-9+/]{4})*(?:[A-Za-z0-9+/]{2}==|[A-Za-z0-9+/]{3}=)?$"))
                {
                    var dataArray = Convert.FromBase64String(base64String);
                    // An MD5 digest is 16 bytes; anything shorter cannot hold a digest, let alone
                    // a value.
                    if (dataArray.Length < 16)
                        return null;

                    // Must happen before the split, otherwise the digest and the value would each
                    // keep one byte of the other.
                    Swap(dataArray, 0, dataArray.Length - 1);

                    var result = new byte[dataArray.Length - 16];
                    Buffer.BlockCopy(dataArray, 16, result, 0, dataArray.Length - 16);

                    using (var md5 = System.Security.Cryptography.MD5.Create())
                    {
                        // The digest is recomputed from the key and the extracted value and
                        // compared with the first 16 bytes of the decoded data.
                        if (IsValidHash(dataArray, md5.ComputeHash(GetHashData(key, result))))
                            return result;
                    }
                }

                return null;
            }

            #region Base value types storage

            /// <summary>
            /// Stores the four bytes from BitConverter in machine byte order; GetInt reads them
            /// back the same way.
            /// </summary>
            public static void Set(string key, int value)
            {
                Set(key, BitConverter.GetBytes(value));
            }

            public static int GetInt(string key, int defaultValue = 0)
            {
                var value = Get(key);
                return value == null ? defaultValue : BitConverter.ToInt32(value, 0);
            }

            /// <summary>
            /// Updates an already cached entry first so later cached reads see the new value, then
            /// writes to storage.
            /// </summary>
            public static void Set(string key, bool value)
            {
                if (_cachedBooleans.ContainsKey(key))
                {
                    _cachedBooleans[key] = value;
                }

                Set(key, BitConverter.GetBytes(value));
            }

            /// <summary>
            /// With useCachedValue the first read, even one that falls back to the default, is
            /// stored in the cache and all later cached reads return it without touching
            /// PlayerPrefs.
            /// </summary>
            public static bool GetBoolean(string key, bool defaultValue = false, bool useCachedValue = false)
            {
                if (useCachedValue)
                {
                    if (_cachedBooleans.ContainsKey(key))
                    {
                        return _cachedBooleans[key];
                    }

                    var value = Get(key);
                    // A missing or invalid entry caches defaultValue, so a later cached read
                    // returns that default until Set writes the key.
                    _cachedBooleans[key] = value == null ? defaultValue : BitConverter.ToBoolean(value, 0);
                    return _cachedBooleans[key];
                }

                var valueToReturn = Get(key);
                return valueToReturn == null ? defaultValue : BitConverter.ToBoolean(valueToReturn, 0);
            }

            public static void Set(string key, float value)
            {
                Set(key, BitConverter.GetBytes(value));
            }

            public static float GetSingle(string key, float defaultValue = 0)
            {
                var value = Get(key);
                return value == null ? defaultValue : BitConverter.ToSingle(value, 0);
            }

            /// <summary>
            /// DateTime.ToBinary keeps the Kind along with the ticks, and GetDateTime rebuilds it
            /// with DateTime.FromBinary.
            /// </summary>
            public static void Set(string key, DateTime value)
            {
                Set(key, BitConverter.GetBytes(value.ToBinary()));
            }

            public static DateTime GetDateTime(string key, DateTime defaultValue = default(DateTime))
            {
                var value = Get(key);
                return value == null ? defaultValue : DateTime.FromBinary(BitConverter.ToInt64(value, 0));
            }

            /// <summary>
            /// Null strings are rejected with an exception before anything is written; an empty
            /// string is stored normally.
            /// </summary>
            public static void Set(string key, string value)
            {
                if (value == null)
                    throw new Exception("Using null is forbidden");

                Set(key, System.Text.Encoding.UTF8.GetBytes(value));
            }

            public static string GetString(string key, string defaultValue = "")
            {
                var value = Get(key);
                return value == null ? defaultValue : System.Text.Encoding.UTF8.GetString(value);
            }

            /// <summary>
            /// Checks only that PlayerPrefs has the key, not that the stored value passes the
            /// digest check.
            /// </summary>
            public static bool HasKey(string key)
            {
                return PlayerPrefs.HasKey(key);
            }

            /// <summary>
            /// Removes the PlayerPrefs entry only; an entry in the boolean cache for the same key
            /// stays.
            /// </summary>
            public static void DeleteKey(string key)
            {
                PlayerPrefs.DeleteKey(key);
            }

            #endregion Base value types storage

            #region Helper methods

            /// <summary>
            /// Compares the digest against the first 16 bytes of the data; the length check returns
            /// false instead of reading past the end.
            /// </summary>
            private static bool IsValidHash(byte[] dataArray, byte[] hash)
            {
                for (var i = 0; i < hash.Length; i++)
                {
                    if (i >= dataArray.Length || dataArray[i] != hash[i])
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Returns a new array with first followed by second; neither input is changed.
            /// </summary>
            private static byte[] Combine(byte[] first, byte[] second)
            {
                var bytes = new byte[first.Length + second.Length];
                Buffer.BlockCopy(first, 0, bytes, 0, first.Length);
                Buffer.BlockCopy(second, 0, bytes, first.Length, second.Length);
                return bytes;
            }

            private static void Swap(byte[] array, int i, int j)
            {
                var t = array[i];
                array[i] = array[j];
                array[j] = t;
            }

            /// <summary>
            /// Array.Reverse reverses the key's UTF-8 bytes in place, then the value bytes are
            /// appended after them.
            /// </summary>
            private static byte[] GetHashData(string key, byte[] byteValueRepresentation)
            {
                var reversedKeyBytes = System.Text.Encoding.UTF8.GetBytes(key);
                Array.Reverse(reversedKeyBytes);
                return Combine(reversedKeyBytes, byteValueRepresentation);
            }

            #endregion Helper methods
        }

        /// <summary>
        /// Backing field for NextGiftTime, created on first access.
        /// </summary>
        private static Observable<DateTime> _nextGiftTime;

        /// <summary>
        /// True for scores above 10100 and for exactly 10000, 9999 or 7500; every other score,
        /// including 10100 itself, is false.
        /// </summary>
        public static bool IsSuspiciousHighscore(int highscore)
        {
            return highscore > 10100 || highscore == 10000 || highscore == 9999 || highscore == 7500;
        }

        /// <summary>
        /// Raised with the world, the previous highscore and the new value before the new value is
        /// written.
        /// </summary>
        public static event Action<WorldName, int, int> WorldHighscoreUpdated;

        /// <summary>
        /// Volcano and Summerland share the "BestScore" key; every other world uses "BestScore_"
        /// followed by the enum name.
        /// </summary>
        public static int GetWorldHighscore(WorldName worldName)
        {
            switch (worldName)
            {
                case WorldName.Volcano:
                case WorldName.Summerland:
                    return Storage.GetInt("BestScore");

                default:
                    return Storage.GetInt("BestScore_" + worldName);
            }
        }

        public static void SetWorldHighscore(WorldName worldName, int value)
        {
            // The old score is read before the write below, so handlers receive both the old and
            // the new values; SafeInvoke comes from the project's extension namespace.
            WorldHighscoreUpdated.SafeInvoke(worldName, GetWorldHighscore(worldName), value);

            switch (worldName)
            {
                case WorldName.Volcano:
                case WorldName.Summerland:
                    Storage.Set("BestScore", value);
                    break;

                default:
                    Storage.Set("BestScore_" + worldName, value);
                    break;
            }

            ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
        }

        /// <summary>
        /// Stored through the PlayerPrefs helpers rather than the hashed Storage class.
        /// </summary>
        public static DateTime AdventurePortalUnlockTime
        {
            get { return PlayerPrefs.GetDateTime("AdventurePortalUnlockTime", default(DateTime)); }
            set { PlayerPrefs.SetDateTime("AdventurePortalUnlockTime", value); }
        }

        /// <summary>
        /// Reads and writes the same key, and a missing key counts as true.
        /// </summary>
        public static bool IsAdventuresPortalLocked
        {
            get { return PlayerPrefs.GetBoolean("IsAdventuresPortalAvailable", true); }
            set { PlayerPrefs.SetBoolean("IsAdventuresPortalAvailable", value); }
        }

        public static bool IsTowerGiftChestOpened
        {
            get { return Storage.GetBoolean("GiftTowerChest"); }
            set
            {
                Storage.Set("GiftTowerChest", value);
                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
            }
        }

        /// <summary>
        /// Builds the observable on first access from storage, defaulting to one hour before the
        /// current unbiased time, so a missing entry reads as a time already past. Each later
        /// change is written back and flags progress.
        /// </summary>
        public static Observable<DateTime> NextGiftTime
        {
            get
            {
                if (_nextGiftTime == null)
                {
                    _nextGiftTime = new Observable<DateTime>(Storage.GetDateTime("NextGiftTime",
                        UnbiasedTime.Instance.Now().AddHours(-1)));

                    _nextGiftTime.Changed += changedValue =>
                    {
                        Storage.Set("NextGiftTime", changedValue);
                        ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                    };
                }

                return _nextGiftTime;
            }
        }

        /// <summary>
        /// Kept in plain PlayerPrefs with "0" as the value when nothing has been saved.
        /// </summary>
        public static string GameVersion
        {
            get { return PlayerPrefs.GetString("GameVersion", "0"); }
            set { PlayerPrefs.SetString("GameVersion", value); }
        }

        public static bool HadWeapon
        {
            get { return PlayerPrefs.GetBoolean("HadWeapon", false); }
            set { PlayerPrefs.SetBoolean("HadWeapon", value); }
        }

        /// <summary>
        /// A missing value defaults to one hour before the local clock, so it reads as already
        /// past.
        /// </summary>
        public static DateTime NextInterstitialAdTime
        {
            get { return Storage.GetDateTime("NextInterstitialAdTime", DateTime.Now.AddHours(-1)); }
            set { Storage.Set("NextInterstitialAdTime", value); }
        }

        /// <summary>
        /// The default is one less than GameSettings.GameSessionsAmount.
        /// </summary>
        public static int NextInterstitialAdRound
        {
            get { return Storage.GetInt("NextInterstitialAdRound", GameSettings.GameSessionsAmount - 1); }
            set { Storage.Set("NextInterstitialAdRound", value); }
        }

        /// <summary>
        /// Flags progress before writing, the reverse of most other setters; both steps run either
        /// way.
        /// </summary>
        public static bool HasSomethingPurchased
        {
            get { return Storage.GetBoolean("HasSomethingPurchased"); }
            set
            {
                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                Storage.Set("HasSomethingPurchased", value);
            }
        }

        /// <summary>
        /// On first read a missing value becomes now plus
        /// GameSettings.DailyCrownsOfferInitialOffset seconds; that value is saved through the
        /// setter, so later reads return the same time.
        /// </summary>
        public static DateTime NextDailyCrownsOfferTime
        {
            get
            {
                try
                {
                    const string key = "NextDailyCrownsOfferTime";
                    var time = PlayerPrefs.GetDateTime(key, default(DateTime));

                    if (time == default(DateTime))
                    {
                        time = UnbiasedTime.Instance.Now().AddSeconds(GameSettings.DailyCrownsOfferInitialOffset);
                        // Assigning through the property also raises the progress-updated flag.
                        NextDailyCrownsOfferTime = time;
                    }

                    return time;
                }
                catch (Exception e)
                {
                    // The raw stored string is added to the log to show what failed to parse, and
                    // the local current time is returned instead.
                    Debug.LogError("Received an exception, while retrieving date-time (" +
                                   PlayerPrefs.GetString("NextDailyCrownsOfferTime", null) + "): " + e.Message);
                    return DateTime.Now;
                }
            }

            set
            {
                PlayerPrefs.SetDateTime("NextDailyCrownsOfferTime", value);
                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
            }
        }

        /// <summary>
        /// Null means no ad time is stored; the fallback to the current unbiased time applies only
        /// when a key exists but fails the digest check.
        /// </summary>
        public static DateTime? NextRestoreEnergyAdTime
        {
            get
            {
                return Storage.HasKey("NextRestoreEnergyAdTime")
                    ? Storage.GetDateTime("NextRestoreEnergyAdTime", UnbiasedTime.Instance.Now())
                    : (DateTime?) null;
            }

            set
            {
                // Assigning null deletes the key, so the getter returns null again.
                if (value.HasValue)
                {
                    Storage.Set("NextRestoreEnergyAdTime", value.Value);
                }
                else
                {
                    Storage.DeleteKey("NextRestoreEnergyAdTime");
                }
            }
        }

        /// <summary>
        /// Daily quest slot ids, their next availability times and per-quest progress counters. A
        /// slot id of -1 means the slot holds no quest.
        /// </summary>
        public static class DailyQuests
        {
            /// <summary>
            /// Grown on demand so any requested index has a position; each get and set of a slot's
            /// next time records the value here.
            /// </summary>
            private static readonly List<DateTime?> _nextDailyQuestsDateTime = new List<DateTime?>();

            public static void SetQuestId(int index, int value)
            {
                // Saving a real id also appends it to the stored list of quests not to be offered
                // again.
                Storage.Set("DailyQuest" + index + "Id", value);

                if (value != -1)
                {
                    var unavailableQuestIds = UnavailableNotCurrentQuests;
                    unavailableQuestIds.Add(value);
                    UnavailableNotCurrentQuests = unavailableQuestIds;
                }
            }

            public static int GetQuestId(int index)
            {
                return Storage.GetInt("DailyQuest" + index + "Id", -1);
            }

            /// <summary>
            /// Pads the list with nulls until index is in range, so the assignment after the write
            /// cannot go out of bounds.
            /// </summary>
            public static void SetNextDailyQuestDateTime(int index, DateTime value)
            {
                while (index >= _nextDailyQuestsDateTime.Count)
                {
                    _nextDailyQuestsDateTime.Add(null);
                }

                Storage.Set("NextDailyQuest" + index + "AvailabilityDate", value);
                _nextDailyQuestsDateTime[index] = value;
            }

            /// <summary>
            /// Reads the stored time, or one hour before the current unbiased time when missing, so
            /// an empty slot reads as already available.
            /// </summary>
            public static DateTime GetNextDailyQuestDateTime(int index)
            {
                while (index >= _nextDailyQuestsDateTime.Count)
                {
                    _nextDailyQuestsDateTime.Add(null);
                }

                var time = Storage.GetDateTime("NextDailyQuest" + index + "AvailabilityDate",
                    UnbiasedTime.Instance.Now().AddHours(-1));

                _nextDailyQuestsDateTime[index] = time;

                return time;
            }

            /// <summary>
            /// Kept as a count key plus one indexed key per id in plain PlayerPrefs; the getter
            /// skips indexed entries that are missing or -1.
            /// </summary>
            private static List<int> UnavailableNotCurrentQuests
            {
                get
                {
                    var readCount = PlayerPrefs.GetInt("UnavailableQuestIdsCount", 0);

                    var result = new List<int>();
                    for (var i = 0; i < readCount; i++)
                    {
                        var id = PlayerPrefs.GetInt("UnavailableQuestIds" + i, -1);
                        if (id != -1)
                            result.Add(id);
                    }

                    return result;
                }

                // Drops -1 and duplicates, writes the list from index 0, then deletes keys left
                // from a longer previous list. Example: 5 stored ids replaced by 3 writes indices
                // 0 to 2, deletes 3 and 4, and sets the count to 3.
                set
                {
                    var readCount = PlayerPrefs.GetInt("UnavailableQuestIdsCount", 0);
                    var idArray = value.Where(id => id != -1).Distinct().ToList();

                    var i = 0;
                    while (i < idArray.Count)
                        PlayerPrefs.SetInt("UnavailableQuestIds" + i, idArray[i++]);
                    while (i < readCount)
                        PlayerPrefs.DeleteKey("UnavailableQuestIds" + i++);

                    PlayerPrefs.SetInt("UnavailableQuestIdsCount", idArray.Count);
                }
            }

            /// <summary>
            /// Merges the stored list with the ids currently in every daily quest slot, adding each
            /// slot id not already present; an empty slot contributes -1 once at most.
            /// </summary>
            public static IEnumerable<int> UnavailableQuestIds
            {
                get
                {
                    var unavailableQuestIds = UnavailableNotCurrentQuests;

                    for (var i = 0; i < DailyQuestsManager.MaxDailyQuestsCount; i++)
                    {
                        var questId = GetQuestId(i);

                        if (!unavailableQuestIds.Contains(questId))
                        {
                            unavailableQuestIds.Add(questId);
                        }
                    }

                    return unavailableQuestIds;
                }

                // Writes the given ids to the stored list; the setter there removes -1 and
                // duplicates.
                set
                {
                    UnavailableNotCurrentQuests = value.ToList();
                }
            }

            public static bool HasUnreviewedQuests
            {
                get { return Storage.GetBoolean("DailyQuestsHasUnreviewedQuests"); }
                set { Storage.Set("DailyQuestsHasUnreviewedQuests", value); }
            }

            /// <summary>
            /// Counters are keyed by quest id, not slot index, so they follow a quest wherever it
            /// sits.
            /// </summary>
            public static void SetModelProgressCounter(int questId, int value)
            {
                Storage.Set("DailyQuestProgressCounter" + questId, value);
            }

            public static int GetModelProgressCounter(int questId)
            {
                return Storage.GetInt("DailyQuestProgressCounter" + questId);
            }

            public static void DeleteModelProgressCounter(int questId)
            {
                Storage.DeleteKey("DailyQuestProgressCounter" + questId);
            }
        }

        /// <summary>
        /// Follower selection, rescue flags, test drives and the princess steal timer, all kept in
        /// plain PlayerPrefs.
        /// </summary>
        public static class Followers
        {
            /// <summary>
            /// Enum.GetValues is read once; the same array instance is returned to every caller of
            /// FollowerTypes.
            /// </summary>
            private static readonly FollowerType[] _followerTypes =
                (FollowerType[]) Enum.GetValues(typeof(FollowerType));

            public static FollowerType[] FollowerTypes
            {
                get { return _followerTypes; }
            }

            private static Observable<FollowerType?> _selectedFollowerType;

            /// <summary>
            /// Built on first access from the stored int, where -1 means no follower selected;
            /// later changes are written back the same way.
            /// </summary>
            public static Observable<FollowerType?> SelectedFollowerType
            {
                get
                {
                    if (_selectedFollowerType == null)
                    {
                        var value = PlayerPrefs.GetInt("SelectedFolowerType", -1);
                        _selectedFollowerType = new Observable<FollowerType?>(value == -1 ? (FollowerType?) null : (FollowerType) value);

                        _selectedFollowerType.Changed += changedValue =>
                        {
                            PlayerPrefs.SetInt("SelectedFolowerType", changedValue.HasValue ? (int) changedValue.Value : -1);
                        };
                    }

                    return _selectedFollowerType;
                }
            }

            /// <summary>
            /// Stored as 1 or 0 under a key built from the enum name, so renaming an enum member
            /// changes its key.
            /// </summary>
            public static bool GetWasFollowerSaved(FollowerType followerType)
            {
                return PlayerPrefs.GetInt(string.Format("Is{0}WasSaved", followerType), 0) == 1;
            }

            public static void SetWasFollowerSaved(FollowerType followerType, bool value)
            {
                PlayerPrefs.SetInt(string.Format("Is{0}WasSaved", followerType), value ? 1 : 0);
                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
            }

            /// <summary>
            /// Stored as the enum name; an empty or unknown name makes Enum.Parse throw, which is
            /// caught and turned into null.
            /// </summary>
            public static FollowerType? TestDriveFollowerType
            {
                get
                {
                    var followerType = PlayerPrefs.GetString("FollowersTestDriveCharacterId", string.Empty);

                    try
                    {
                        return (FollowerType) Enum.Parse(typeof(FollowerType), followerType);
                    }
                    catch
                    {
                        return null;
                    }
                }

                // Null is written through PlayerPrefs.SetString when no follower is on test drive.
                set { PlayerPrefs.SetString("FollowersTestDriveCharacterId", value == null ? null : value.ToString()); }
            }

            public static DateTime NextTestDriveTime
            {
                get { return PlayerPrefs.GetDateTime("FollowersNextTestDriveTime", default(DateTime)); }
                set { PlayerPrefs.SetDateTime("FollowersNextTestDriveTime", value); }
            }

            /// <summary>
            /// The getter lists every follower type with a saved flag; the setter writes a flag for
            /// every type, true only for those in the list, which also flags progress once per
            /// type.
            /// </summary>
            public static List<FollowerType> SavedFollowers
            {
                get { return FollowerTypes.Where(GetWasFollowerSaved).ToList(); }

                set
                {
                    foreach (var followerType in FollowerTypes)
                    {
                        SetWasFollowerSaved(followerType, value.Contains(followerType));
                    }
                }
            }

            /// <summary>
            /// The follower on test drive is always available. The princess also needs to be saved
            /// and either have no steal time stored or a steal time still in the future; other
            /// followers need only their saved flag.
            /// </summary>
            public static bool GetIsFollowerAvailable(FollowerType followerType)
            {
                if (TestDriveFollowerType.HasValue && TestDriveFollowerType == followerType)
                {
                    return true;
                }
                
                // The steal time is read only after IsPrincessStealTimeSet is true, because
                // parsing a missing key's empty string throws.
                return followerType == FollowerType.Princess
                    ? GetWasFollowerSaved(FollowerType.Princess) && (!IsPrincessStealTimeSet ||
                                                                     PrincessNextStealTime >
                                                                     UnbiasedTime.Instance.Now())
                    : GetWasFollowerSaved(followerType);
            }

            /// <summary>
            /// Stored as the decimal text of DateTime.ToBinary; read it only when
            /// IsPrincessStealTimeSet is true.
            /// </summary>
            public static DateTime PrincessNextStealTime
            {
                get
                {
                    return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("NextStealTime", string.Empty)));
                }

                set { PlayerPrefs.SetString("NextStealTime", value.ToBinary().ToString()); }
            }

            public static bool IsPrincessStealTimeSet
            {
                get { return PlayerPrefs.HasKey("NextStealTime"); }
            }

            public static void RemovePrincessStealTime()
            {
                PlayerPrefs.DeleteKey("NextStealTime");
            }
        }

        /// <summary>
        /// Player-facing options kept in plain PlayerPrefs, plus a screen orientation that is held
        /// in memory only.
        /// </summary>
        public static class Settings
        {
            public static bool IsBloodTurnedOff
            {
                get
                {
                    // Only a stored 1 counts as on; any other number reads as false.
                    return PlayerPrefs.GetInt("NoBlood", 0) == 1;
                }

                set { PlayerPrefs.SetInt("NoBlood", value ? 1 : 0); }
            }

            public static bool IsMusicTurnedOff
            {
                get
                {
                    return PlayerPrefs.GetInt("Mute") == 1;
                }

                set { PlayerPrefs.SetInt("Mute", value ? 1 : 0); }
            }

            public static bool IsSoundsTurnedOff
            {
                get { return PlayerPrefs.GetInt("IsSoundsTurnedOff") == 1; }
                set { PlayerPrefs.SetInt("IsSoundsTurnedOff", value ? 1 : 0); }
            }

            public static bool IsHapticFeedbackTurnedOff
            {
                get { return PlayerPrefs.GetBoolean("IsHapticFeedbackTurnedOff"); }
                set { PlayerPrefs.SetBoolean("IsHapticFeedbackTurnedOff", value); }
            }

            /// <summary>
            /// AutoRotation enables autorotation to all four orientations; a fixed orientation
            /// enables only the matching one and disables the rest.
            /// </summary>
            private static void ApplyScreenOrientation(ScreenOrientation screenOrientation)
            {
                var isAutorotateToLevel =
                    screenOrientation == ScreenOrientation.AutoRotation;

                Screen.orientation = screenOrientation;

                Screen.autorotateToLandscapeLeft =
                    isAutorotateToLevel || screenOrientation == ScreenOrientation.LandscapeLeft;

                Screen.autorotateToLandscapeRight =
                    isAutorotateToLevel || screenOrientation == ScreenOrientation.LandscapeRight;

                Screen.autorotateToPortrait =
                    isAutorotateToLevel || screenOrientation == ScreenOrientation.Portrait;

                Screen.autorotateToPortraitUpsideDown =
                    isAutorotateToLevel || screenOrientation == ScreenOrientation.PortraitUpsideDown;
            }

            /// <summary>
            /// Not persisted: it starts as AutoRotation on each launch and is applied to the screen
            /// only when the property is set.
            /// </summary>
            private static ScreenOrientation _screenOrientation = ScreenOrientation.AutoRotation;

            public static ScreenOrientation ScreenOrientation
            {
                get { return _screenOrientation; }
                set
                {
                    _screenOrientation = value;
                    ApplyScreenOrientation(value);
                }
            }
        }

        /// <summary>
        /// One-time tutorial flags and the character used for the tutorial chest.
        /// </summary>
        public static class Tutorial
        {
            public static bool IsFreeLockedChestUsed
            {
                get { return PlayerPrefs.GetBoolean("IsFreeLockedChestUsed"); }
                set
                {
                    PlayerPrefs.SetBoolean("IsFreeLockedChestUsed", value);
                    ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                }
            }

            /// <summary>
            /// True only for tutorial-rarity chests while the one free unlock has not been used.
            /// </summary>
            public static bool IsFreeUnlockAvailable(LockedChestRarity rarity)
            {
                return !IsFreeLockedChestUsed && rarity == LockedChestRarity.Tutorial;
            }

            public static bool IsReviveUsed
            {
                get { return PlayerPrefs.GetBoolean("IsReviveUsed"); }
                set
                {
                    PlayerPrefs.SetBoolean("IsReviveUsed", value);
                    ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                }
            }

            public static bool IsAdventuresPortalTutorialComplete
            {
                get { return PlayerPrefs.GetBoolean("IsAdventuresPortalTutorialComplete", false); }
                set { PlayerPrefs.SetBoolean("IsAdventuresPortalTutorialComplete", value); }
            }

            /// <summary>
            /// When the key is missing this logs an error and returns the id of the first entry in
            /// GameSettings.CharactersList.
            /// </summary>
            public static string TutorialChestCharacterId
            {
                get
                {
                    if (PlayerPrefs.HasKey("TutorialChestCharacterId"))
                    {
                        return PlayerPrefs.GetString("TutorialChestCharacterId", string.Empty);
                    }

                    Debug.LogError("TutorialChestCharacterId not set! Returning default helmet id.");
                    return GameSettings.CharactersList[0].Id;
                }

                set { PlayerPrefs.SetString("TutorialChestCharacterId", value); }
            }
        }

        /// <summary>
        /// Spell tower level, power, acquired spells and the selected spell.
        /// </summary>
        public static class Tower
        {
            private static readonly SpellType[] _spellTypes = (SpellType[]) Enum.GetValues(typeof(SpellType));

            public static SpellType[] SpellTypes
            {
                get { return _spellTypes; }
            }

            /// <summary>
            /// One level per entry in GameSettings.TowerLevelUpgradePrices.
            /// </summary>
            public static int MaxLevel
            {
                get { return GameSettings.TowerLevelUpgradePrices.Length; }
            }

            private static ObservableSecureInt32 _currentLevel;

            /// <summary>
            /// Lazily wraps the stored level, default 0, in an ObservableSecureInt32 whose changes
            /// are written back and flag progress.
            /// </summary>
            public static ObservableSecureInt32 CurrentLevel
            {
                get
                {
                    if (_currentLevel == null)
                    {
                        _currentLevel = new ObservableSecureInt32(Storage.GetInt("SpellTowerLevel"));
                        _currentLevel.Changed += changedValue =>
                        {
                            Storage.Set("SpellTowerLevel", changedValue);
                            ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                        };
                    }

                    return _currentLevel;
                }
            }

            /// <summary>
            /// Valid levels are 0 through MaxLevel - 1; anything else logs an error and returns a
            /// price of 0.
            /// </summary>
            public static int GetLevelUpgradePrice(int level)
            {
                if (level >= 0 && level < MaxLevel)
                {
                    return GameSettings.TowerLevelUpgradePrices[level];
                }

                Debug.LogError(string.Format("Tower level {0} is unset", level));
                return 0;
            }

            /// <summary>
            /// Defaults to 1 when nothing valid is stored; the int from storage becomes a
            /// SecureInt32 through a conversion defined on that type.
            /// </summary>
            public static SecureInt32 Power
            {
                get { return Storage.GetInt("SpellTowerPower", 1); }
                set
                {
                    Storage.Set("SpellTowerPower", value);
                    ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                }
            }

            public static int PowerUpgradePrice
            {
                // Example: with Power 3 and an increment of 50 the price is 150.
                get { return Power * GameSettings.TowerPowerUpgradePriceIncrement; }
            }

            /// <summary>
            /// The setter writes a flag for every spell type, true only for those in the list,
            /// flagging progress once per type.
            /// </summary>
            public static List<SpellType> AvailableSpellTypes
            {
                get { return SpellTypes.Where(GetSpellAcquisitionState).ToList(); }

                set
                {
                    foreach (var spellType in SpellTypes)
                    {
                        SetSpellAcquisitionState(spellType, value.Contains(spellType));
                    }
                }
            }

            /// <summary>
            /// The key uses the spell's integer value, unlike follower keys, which use the enum
            /// name.
            /// </summary>
            public static bool GetSpellAcquisitionState(SpellType spellType)
            {
                return Storage.GetBoolean(string.Format("IsSpell{0}Acquired", (int) spellType));
            }

            public static void SetSpellAcquisitionState(SpellType spellType, bool value)
            {
                Storage.Set(string.Format("IsSpell{0}Acquired", (int) spellType), value);
                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
            }

            private static Observable<SpellType?> _selectedSpellType;

            /// <summary>
            /// Built on first access from the stored int, where -1 means no spell selected; changes
            /// are written back the same way.
            /// </summary>
            public static Observable<SpellType?> SelectedSpellType
            {
                get
                {
                    if (_selectedSpellType == null)
                    {
                        var value = PlayerPrefs.GetInt("SelectedSpellType", -1);
                        _selectedSpellType = new Observable<SpellType?>(value == -1 ? (SpellType?) null : (SpellType) value);

                        _selectedSpellType.Changed += changedValue =>
                        {
                            PlayerPrefs.SetInt("SelectedSpellType", changedValue.HasValue ? (int) changedValue.Value : -1);
                        };
                    }

                    return _selectedSpellType;
                }
            }

            /// <summary>
            /// Collects spells from tower levels 0 through CurrentLevel inclusive, skipping entries
            /// already collected and those not acquired, then picks one at random. Returns null
            /// when none qualify; Random.Range with ints excludes the upper bound, so the index
            /// stays in range.
            /// </summary>
            public static SpellsData.DictionaryElement GetRandomAvailableSpellData()
            {
                var availableSpellsData = new List<SpellsData.DictionaryElement>();

                for (var i = 0; i <= CurrentLevel; i++)
                {
                    var spellsData = SpellsData.GetTowerLevelSpellsData(i);

                    foreach (var spellData in spellsData)
                    {
                        if (availableSpellsData.Contains(spellData))
                        {
                            continue;
                        }

                        if (GetSpellAcquisitionState(spellData.Key))
                        {
                            availableSpellsData.Add(spellData);
                        }
                    }
                }

                return availableSpellsData.Count > 0
                    ? availableSpellsData[UnityEngine.Random.Range(0, availableSpellsData.Count)]
                    : null;
            }
        }

        /// <summary>
        /// Currencies and energy, each a lazily created ObservableSecureInt32 backed by hashed
        /// storage.
        /// </summary>
        public static class Resources
        {
            private static ObservableSecureInt32 _crowns;

            /// <summary>
            /// Missing or invalid stored values start at 0; each change is written back and flags
            /// progress.
            /// </summary>
            public static ObservableSecureInt32 Crowns
            {
                get
                {
                    if (_crowns == null)
                    {
                        _crowns = new ObservableSecureInt32(Storage.GetInt("Crowns"));
                        _crowns.Changed += changedValue =>
                        {
                            Storage.Set("Crowns", changedValue);
                            ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                        };
                    }

                    return _crowns;
                }
            }

            private static ObservableSecureInt32 _stars;

            public static ObservableSecureInt32 Stars
            {
                get
                {
                    if (_stars == null)
                    {
                        _stars = new ObservableSecureInt32(Storage.GetInt("Stars"));
                        _stars.Changed += changedValue =>
                        {
                            Storage.Set("Stars", changedValue);
                            ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                        };
                    }
                    return _stars;
                }
            }

            private static ObservableSecureInt32 _coins;

            /// <summary>
            /// Unlike the other resources here, coin changes are written back without setting the
            /// progress-updated flag.
            /// </summary>
            public static ObservableSecureInt32 Coins
            {
                get
                {
                    if (_coins == null)
                    {
                        _coins = new ObservableSecureInt32(Storage.GetInt("Coins"));
                        _coins.Changed += changedValue =>
                        {
                            Storage.Set("Coins", changedValue);
                        };
                    }
                    return _coins;
                }
            }

            private static ObservableSecureInt32 _energy;

            public static ObservableSecureInt32 Energy
            {
                get
                {
                    if (_energy == null)
                    {
                        _energy = new ObservableSecureInt32(Storage.GetInt("Energy"));
                        _energy.Changed += changedValue =>
                        {
                            Storage.Set("Energy", changedValue);
                            ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                        };
                    }
                    return _energy;
                }
            }

            /// <summary>
            /// Null means no restore time is stored; assigning null deletes the key.
            /// </summary>
            public static DateTime? NextEnergyRestoreTime
            {
                get
                {
                    return Storage.HasKey("NextEnergyRestoreTime")
                        ? Storage.GetDateTime("NextEnergyRestoreTime", UnbiasedTime.Instance.Now())
                        : (DateTime?)null;
                }

                set
                {
                    if (value.HasValue)
                    {
                        Storage.Set("NextEnergyRestoreTime", value.Value);
                    }
                    else
                    {
                        Storage.DeleteKey("NextEnergyRestoreTime");
                    }
                }
            }
        }

        /// <summary>
        /// Character unlocks, the selected and equipped character, test drives and per-character
        /// round counts.
        /// </summary>
        public static class Characters
        {
            /// <summary>
            /// While a test drive is active the test-drive id is returned instead of the stored
            /// choice; otherwise the default is the first character in GameSettings.CharactersList.
            /// </summary>
            public static string SelectedCharacterId
            {
                get
                {
                    return IsTestDriveActive
                                ? TestDriveCharacterId
                                : Storage.GetString("SelectedCharacterId", GameSettings.CharactersList[0].Id);
                }

                set { Storage.Set("SelectedCharacterId", value); }
            }

            public static string TestDriveCharacterId
            {
                // An empty string means no test drive; setting null throws because Storage rejects
                // null strings.
                get { return Storage.GetString("TestDriveHelmetId", string.Empty); }

                set
                {
                    Storage.Set("TestDriveHelmetId", value);
                }
            }

            public static bool IsTestDriveActive
            {
                get { return !string.IsNullOrEmpty(TestDriveCharacterId); }
            }

            /// <summary>
            /// Enumerated lazily, so each pass checks the current unlock state; the character on
            /// test drive is left out.
            /// </summary>
            public static IEnumerable<string> Collected
            {
                get
                {
                    foreach (var character in GameSettings.CharactersList)
                    {
                        if (IsCollected(character.Id))
                            yield return character.Id;
                    }
                }

                // Flags progress, then unlocks each listed character and locks every other one in
                // GameSettings.CharactersList.
                set
                {
                    ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;

                    foreach (var character in GameSettings.CharactersList)
                    {
                        if (value.Contains(character.Id))
                            Unlock(character.Id);
                        else
                            Lock(character.Id);
                    }
                }
            }

            /// <summary>
            /// Returns early for characters already unlocked, so the progress flag is raised only
            /// on a real change.
            /// </summary>
            public static void Unlock(string characterId)
            {
                if (IsUnlocked(characterId))
                    return;

                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
                Storage.Set("helmet." + characterId, true);
            }

            /// <summary>
            /// Writes false only when the character is currently unlocked, so characters never
            /// unlocked get no key.
            /// </summary>
            public static void Lock(string characterId)
            {
                if (IsUnlocked(characterId))
                    Storage.Set("helmet." + characterId, false);
            }

            /// <summary>
            /// A character unlocked only for the current test drive does not count as collected.
            /// </summary>
            public static bool IsCollected(string characterId, bool useCachedValue = false)
            {
                return IsUnlocked(characterId, useCachedValue) && (!IsTestDriveActive || TestDriveCharacterId != characterId);
            }

            public static bool IsUnlocked(string characterId, bool useCachedValue = false)
            {
                return Storage.GetBoolean("helmet." + characterId, false, useCachedValue);
            }

            /// <summary>
            /// Compares the stored equipped id with ordinal string equality; nothing equipped reads
            /// as an empty string.
            /// </summary>
            public static bool IsInUse(string characterId)
            {
                return string.Equals(Storage.GetString("equipped_helmet", string.Empty), characterId);
            }

            public static void Use(string characterId)
            {
                Storage.Set("equipped_helmet", characterId);
            }

            /// <summary>
            /// The raw character id is used as the PlayerPrefs key, with 0 when nothing is stored.
            /// </summary>
            public static int GetPlayedRoundCount(string characterId)
            {
                return PlayerPrefs.GetInt(characterId, 0);
            }

            public static void SetPlayedRoundCount(string characterId, int value)
            {
                PlayerPrefs.SetInt(characterId, value);
            }
        }

        /// <summary>
        /// Whether progress sync is on and which account it was linked to, all in plain
        /// PlayerPrefs.
        /// </summary>
        public static class ProgressSynchronization
        {
            public static bool GameProgressIsSyncActivated
            {
                // Any stored value above 0 counts as on.
                get { return PlayerPrefs.GetInt("GameProgressIsSyncActivated") > 0; }
                set { PlayerPrefs.SetInt("GameProgressIsSyncActivated", value ? 1 : 0); }
            }

            public static string GameProgressSyncAccountId
            {
                get { return PlayerPrefs.GetString("GameProgressSyncedLocalSocialNetworkAccountId", string.Empty); }
                set { PlayerPrefs.SetString("GameProgressSyncedLocalSocialNetworkAccountId", value); }
            }

            public static string GameProgressSyncAccountName
            {
                get { return PlayerPrefs.GetString("GameProgressSyncedLocalSocialNetworkAccountName", string.Empty); }
                set { PlayerPrefs.SetString("GameProgressSyncedLocalSocialNetworkAccountName", value); }
            }
        }

        /// <summary>
        /// Show times and per-pack availability, expiration and appearance data, each keyed by pack
        /// id plus a suffix.
        /// </summary>
        public static class PremiumPacks
        {
            public static DateTime NextSummerPackShowTime
            {
                // With nothing stored this returns the current unbiased time, so the pack counts
                // as due now.
                get { return PlayerPrefs.GetDateTime("NextSummerPackShowTime", UnbiasedTime.Instance.Now()); }
                set { PlayerPrefs.SetDateTime("NextSummerPackShowTime", value); }
            }

            public static DateTime NextTempOfferShowTime
            {
                get { return PlayerPrefs.GetDateTime("NextTempOfferShowTime", UnbiasedTime.Instance.Now()); }
                set { PlayerPrefs.SetDateTime("NextTempOfferShowTime", value); }
            }

            public static void SetNextTestDriveDateTime(string id, DateTime value)
            {
                PlayerPrefs.SetDateTime(id + "_NextTestDriveTime", value);
            }

            public static DateTime GetNextTestDriveDateTime(string id)
            {
                return PlayerPrefs.GetDateTime(id + "_NextTestDriveTime", UnbiasedTime.Instance.Now());
            }

            public static bool HasExpirationTime(string id)
            {
                return PlayerPrefs.HasKey(id + "_ExpirationTime");
            }

            public static DateTime GetExpirationTime(string id)
            {
                return PlayerPrefs.GetDateTime(id + "_ExpirationTime", default(DateTime));
            }

            public static void SetExpirationTime(string id, DateTime value)
            {
                PlayerPrefs.SetDateTime(id + "_ExpirationTime", value);
            }

            public static bool HasAvailability(string id)
            {
                return PlayerPrefs.HasKey(id + "_IsAvailable");
            }

            public static bool IsAvailable(string id)
            {
                return PlayerPrefs.GetBoolean(id + "_IsAvailable");
            }

            public static void SetAvailability(string id, bool value)
            {
                PlayerPrefs.SetBoolean(id + "_IsAvailable", value);
            }

            public static DateTime GetAppearanceTime(string id)
            {
                return PlayerPrefs.GetDateTime(id + "_AppearanceTime", default(DateTime));
            }


            public static void SetAppearanceTime(string id, DateTime value)
            {
                PlayerPrefs.SetDateTime(id + "_AppearanceTime", value);
            }

            /// <summary>
            /// The getter is lazy: it reads the count and ids when enumerated, and a missing id
            /// entry yields an empty string.
            /// </summary>
            public static IEnumerable<string> AvailablePackIds
            {
                get
                {
                    var availablePacksCount = PlayerPrefs.GetInt("AvailablePacksCount");
                    for (var i = 0; i < availablePacksCount; i++)
                    {
                        yield return PlayerPrefs.GetString("PackId" + i, string.Empty);
                    }
                }

                // Writes the new ids from index 0 and deletes keys beyond the new length up to the
                // old count. Example: 4 stored ids replaced by 2 writes PackId0 and PackId1,
                // deletes PackId2 and PackId3, and sets the count to 2.
                set
                {
                    var readCount = PlayerPrefs.GetInt("AvailablePacksCount");
                    var idArray = value.ToArray();

                    for (var i = 0; i < Mathf.Max(readCount, idArray.Length); i++)
                    {
                        if (i < idArray.Length)
                        {
                            PlayerPrefs.SetString("PackId" + i, idArray[i]);
                        }
                        else
                        {
                            PlayerPrefs.DeleteKey("PackId" + i);
                        }
                    }

                    PlayerPrefs.SetInt("AvailablePacksCount", idArray.Length);
                }
            }
        }

        /// <summary>
        /// Per-slot chest rarity, state and unlock time, plus per-rarity spawn times and gathered
        /// counts.
        /// </summary>
        public static class LockedChests
        {
            /// <summary>
            /// One observable per slot index, created in index order and kept for the process
            /// lifetime.
            /// </summary>
            private static readonly List<Observable<ChestSlot.SlotState>> _slotStates =
                new List<Observable<ChestSlot.SlotState>>();

            public static LockedChestRarity GetLockedChestRarityBySlotIndex(int slotIndex)
            {
                return (LockedChestRarity) PlayerPrefs.GetInt(string.Format("Slot{0}ChestRarity", slotIndex), 0);
            }

            public static void SetLockedChestRarityBySlotIndex(int slotIndex, LockedChestRarity rarity)
            {
                PlayerPrefs.SetInt(string.Format("Slot{0}ChestRarity", slotIndex), (int) rarity);
            }

            /// <summary>
            /// Creates observables for every missing index up to slotIndex, so asking for slot 3
            /// first also creates slots 0 through 2. A negative index skips the loop and the list
            /// indexer throws.
            /// </summary>
            public static Observable<ChestSlot.SlotState> GetChestSlotState(int slotIndex)
            {
                for (var i = _slotStates.Count; i <= slotIndex; i++)
                {
                    // The copy gives each handler its own index; the for loop variable is a single
                    // variable shared by all iterations, so capturing i would write every slot
                    // under the final index.
                    var stateIndex = i;
                    var observableSlotState = new Observable<ChestSlot.SlotState>(
                        (ChestSlot.SlotState) PlayerPrefs.GetInt(string.Format("Slot{0}State", i), 0));

                    observableSlotState.Changed += value =>
                    {
                        PlayerPrefs.SetInt(string.Format("Slot{0}State", stateIndex), (int) value);
                    };

                    _slotStates.Add(observableSlotState);
                }

                return _slotStates[slotIndex];
            }

            public static DateTime GetUnlockDateTime(int slotIndex)
            {
                return PlayerPrefs.GetDateTime(string.Format("Slot{0}UnlockTime", slotIndex),
                    default(DateTime));
            }

            public static void SetUnlockDateTime(int slotIndex, DateTime dateTime)
            {
                PlayerPrefs.SetDateTime(string.Format("Slot{0}UnlockTime", slotIndex), dateTime);
            }

            /// <summary>
            /// When no spawn time is stored this returns the current unbiased time minus timeOffset
            /// seconds.
            /// </summary>
            public static DateTime GetPreviousSpawnDateTime(LockedChestRarity rarity, float timeOffset)
            {
                return PlayerPrefs.GetDateTime(rarity.ToString() + "ChestSpawnDate",
                    UnbiasedTime.Instance.Now().AddSeconds(-timeOffset));
            }

            public static void SetPreviousSpawnDateTime(LockedChestRarity rarity, DateTime dateTime)
            {
                PlayerPrefs.SetDateTime(rarity.ToString() + "ChestSpawnDate", dateTime);
            }

            public static int GetGatheredLockedChestsCountByRarity(LockedChestRarity rarity)
            {
                return PlayerPrefs.GetInt("Gathered" + rarity.ToString() + "ChestsCount", 0);
            }

            public static void SetGatheredLockedChestsCountByRarity(LockedChestRarity rarity, int value)
            {
                PlayerPrefs.SetInt("Gathered" + rarity.ToString() + "ChestsCount", value);
                ProgressSavingSystem.GameProgress.IsGameProgressUpdated = true;
            }

            public static bool IsCommonChestRatePopupShown
            {
                get { return PlayerPrefs.GetBoolean("IsCommonChestRatePopupShown", false); }
                set { PlayerPrefs.SetBoolean("IsCommonChestRatePopupShown", value); }
            }
        }

        /// <summary>
        /// Remembers which Android permissions have been requested; this class has no way to clear
        /// the flag once set.
        /// </summary>
        public static class Permissions
        {
            public static bool WasPermissionRequested(AndroidPermission permission)
            {
                return PlayerPrefs.GetBoolean("WAS_REQUESTED_" + permission.ToString(), false);
            }

            public static void SetPermissionRequested(AndroidPermission permission)
            {
                PlayerPrefs.SetBoolean("WAS_REQUESTED_" + permission.ToString(), true);
            }
        }
    }
}
