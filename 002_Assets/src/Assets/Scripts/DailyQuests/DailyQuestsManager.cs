/*
 * Keeps up to three daily quests in static slots, backed by the quest ids and next-quest times
 * that GameData.DailyQuests persists. Initialize rebuilds models from the stored ids and tries to
 * fill empty slots whose cooldown has passed; the static getters run it lazily if Start has not
 * yet done so. A slot is emptied either by Discard, which assigns a new quest at once, or by
 * FinilizeQuest, which starts a cooldown and schedules a notification. AssignQuest picks at random
 * among descriptions not listed as unavailable, then cancels that slot's notification.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DailyQuests.Models;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;
using WillHero.PushNotificationsSystem;

namespace Assets.Scripts.DailyQuests
{
    public class DailyQuestsManager : MonoSingleton<DailyQuestsManager>
    {
        public const int MaxDailyQuestsCount = 3;

        /// <summary>
        /// Cooldown after a finished quest before its slot may get a new one. The default is 4 * 60
        /// * 60 = 14400 seconds, which is four hours, unless the inspector overrides it.
        /// </summary>
        [SerializeField] private float _secondsBetweenQuests = 4 * 60 * 60;
        /// <summary>
        /// AreQuestsAvailable turns true once GameSettings.GameSessionsAmount reaches this; with
        /// the default, that is 5 sessions.
        /// </summary>
        [SerializeField] private int _minRequiredSession = 5;

        /// <summary>
        /// The slots are static, so they outlive any one manager object, and OnDestroy of the
        /// current instance disposes them. A null entry marks an empty slot.
        /// </summary>
        private static readonly DailyQuestModel[] _models = new DailyQuestModel[MaxDailyQuestsCount];
        /// <summary>
        /// Reset to false in OnDestroy, so that a later instance rebuilds the slots from GameData.
        /// </summary>
        private static readonly Observable<bool> _isInitialized = new Observable<bool>(false);

        public static Observable<bool> IsInitialized
        {
            get { return _isInitialized; }
        }

        public static float SecondsBetweenQuests
        {
            get { return Instance._secondsBetweenQuests; }
        }

        public static bool AreQuestsAvailable
        {
            get
            {
                // Going through Instance lets this property work before Start has run.
                if (!IsInitialized.Value)
                {
                    Instance.Initialize();
                }

                return GameSettings.GameSessionsAmount >= Instance._minRequiredSession;
            }
        }

        public static IEnumerable<DailyQuestModel> DailyQuestsModels
        {
            get
            {
                if (!IsInitialized.Value)
                {
                    Instance.Initialize();
                }

                // Empty slots are re-checked on every read, so a slot whose cooldown has elapsed
                // gets a quest the next time this is read. Slots still on cooldown stay null in
                // the returned array.
                for (var i = 0; i < MaxDailyQuestsCount; i++)
                {
                    if (_models[i] == null)
                    {
                        Instance.TryToAssignQuest(i);
                    }
                }

                return _models;
            }
        }

        private void Start()
        {
            Initialize();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Only the object that Instance currently points to clears the shared static slots;
            // any other object returns here.
            if (Instance != this)
            {
                return;
            }

            for (var i = 0; i < MaxDailyQuestsCount; i++)
            {
                if (_models[i] != null)
                {
                    _models[i].Dispose();
                    _models[i] = null;
                }
            }

            IsInitialized.Value = false;
        }

        public void Initialize()
        {
            if (IsInitialized.Value)
            {
                return;
            }

            for (var i = 0; i < MaxDailyQuestsCount; i++)
            {
                // GameData stores -1 for a slot with no quest, and ClearSlot writes that value.
                var questId = GameData.DailyQuests.GetQuestId(i);

                if (questId != -1)
                {
                    _models[i] = CreateModel(DailyQuestsDescriptions.Instance[questId]);
                }
                else
                {
                    TryToAssignQuest(i);
                }
            }

            IsInitialized.Value = true;
        }

        /// <summary>
        /// Drops the quest in a slot and assigns a replacement at once, without any cooldown.
        /// </summary>
        public static void Discard(int index)
        {
            ClearSlot(index);
            Instance.AssignQuest(index);
        }

        /// <summary>
        /// Empties the slot and starts its cooldown: the next-quest time is UnbiasedTime's now plus
        /// SecondsBetweenQuests, and a notification is scheduled for the slot. TryToAssignQuest
        /// fills the slot once that time has passed.
        /// </summary>
        public static void FinilizeQuest(int index)
        {
            ClearSlot(index);
            GameData.DailyQuests.SetNextDailyQuestDateTime(index,
                UnbiasedTime.Instance.Now().AddSeconds(SecondsBetweenQuests));
            MonoSingleton<PushNotifications>.Instance.ScheduleQuestNotification(index);
        }

        private static void ClearSlot(int index)
        {
            if (_models[index] != null)
            {
                _models[index].Clear();
                _models[index] = null;
            }

            // Persisting -1 keeps Initialize from rebuilding the quest after a restart.
            GameData.DailyQuests.SetQuestId(index, -1);
        }

        private void TryToAssignQuest(int index)
        {
            // A slot whose next-quest time is still in the future stays null.
            if (GameData.DailyQuests.GetNextDailyQuestDateTime(index) <= UnbiasedTime.Instance.Now())
            {
                AssignQuest(index);
            }
        }

        private void AssignQuest(int index)
        {
            var descriptions = DailyQuestsDescriptions.Instance.Descriptions;
            // Ids in UnavailableQuestIds are left out. When that excludes every description, the
            // list is reset to the ids now in the three slots, with -1 for empty ones, and only
            // those are avoided. Example: descriptions 1 to 4 are all unavailable and the slots
            // hold 2, -1 and 4; the list becomes [2, -1, 4] and the candidates are 1 and 3.
            var unavailableQuestIds = GameData.DailyQuests.UnavailableQuestIds.ToList();
            var candidates = descriptions.Where(d => !unavailableQuestIds.Contains(d.Id)).ToList();

            if (candidates.Count == 0)
            {
                var currentQuestIds = Enumerable.Range(0, MaxDailyQuestsCount).Select(GameData.DailyQuests.GetQuestId).ToList();
                GameData.DailyQuests.UnavailableQuestIds = currentQuestIds;
                candidates = descriptions.Where(d => !currentQuestIds.Contains(d.Id)).ToList();
            }

            // Unity's int Random.Range excludes the upper bound, so any index from 0 to Count-1
            // can come out.
            var description = candidates[Random.Range(0, candidates.Count)];

            GameData.DailyQuests.SetQuestId(index, description.Id);
            _models[index] = CreateModel(description);
            // Sets the persisted HasUnreviewedQuests flag whenever a new quest lands in a slot.
            GameData.DailyQuests.HasUnreviewedQuests = true;
            // The slot holds a quest again, so the notification that FinilizeQuest scheduled for
            // it is cancelled.
            MonoSingleton<PushNotifications>.Instance.CancelQuestNotification(index);
        }

        private static DailyQuestModel CreateModel(DailyQuestDescription description)
        {
            // Each model receives only the description's id. RoundsPlayed and any value not listed
            // take the default branch.
            switch (description.Type)
            {
                case DailyQuestType.MonstersKilled:
                    return new MonstersKilledQuestModel(description.Id);
                case DailyQuestType.ObjectsAcquired:
                    return new ObjectsAcquiredQuestModel(description.Id);
                case DailyQuestType.TntDestroyed:
                    return new TntDestroyedQuestModel(description.Id);
                case DailyQuestType.BouldersDestroyed:
                    return new BouldersDestroyedQuestModel(description.Id);
                case DailyQuestType.BridgesDestroyed:
                    return new BridgesDestroyedQuestModel(description.Id);
                case DailyQuestType.WorldComplete:
                    return new WorldCompleteQuestModel(description.Id);
                case DailyQuestType.Dashes:
                    return new DashesQuestModel(description.Id);
                default:
                    return new RoundsPlayedQuestModel(description.Id);
            }
        }
    }
}
