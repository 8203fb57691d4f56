/*
 * Keeps one daily quest's progress counter, which the constructor loads from GameData by quest id
 * and caps at the description's RequiredCounterValue. The constructor also subscribes to
 * GameController round events. Subclasses implement the round handlers and call
 * TryToIncreaseCounter, which changes only the in-memory counter. ApplyProgress writes the counter
 * back and marks completion. Dispose must run to unsubscribe from those events, and Clear deletes
 * the stored counter before disposing.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Extentions.SecureTypes;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.DailyQuests.Models
{
    public abstract class DailyQuestModel : IDisposable
    {
        private readonly int _questId;

        protected DailyQuestModel(int questId)
        {
            _questId = questId;

            Description = SingletonResourcesAsset<DailyQuestsDescriptions>.Instance[questId];

            if (Description == null)
            {
                Debug.LogError("Unable to get data for QuestId: " + questId);
            }

            Counter = GameData.DailyQuests.GetModelProgressCounter(_questId);

            ApplyProgress();

            GameController.RoundStarted += OnRoundStartedInternal;
            GameController.RoundFinished += OnRoundFinished;
        }

        public DailyQuestDescription Description { get; private set; }

        public SecureInt32 Counter { get; private set; }

        public int QuestId
        {
            get { return _questId; }
        }

        public bool IsComplete { get; private set; }
        public bool IsUpdated { get; private set; }

        /// <summary>
        /// Clears IsUpdated before the subclass handler runs, so the flag reflects only counter
        /// changes made since the current round began.
        /// </summary>
        private void OnRoundStartedInternal()
        {
            IsUpdated = false;
            OnRoundStarted();
        }
        protected abstract void OnRoundStarted();
        protected abstract void OnRoundFinished();

        /// <summary>
        /// Clamps the counter, saves it, and sets IsComplete once it reaches the required value;
        /// nothing here ever resets IsComplete to false.
        /// </summary>
        public void ApplyProgress()
        {
            Counter = Mathf.Min(Counter, Description.RequiredCounterValue);
            GameData.DailyQuests.SetModelProgressCounter(_questId, Counter);

            if (Counter < Description.RequiredCounterValue)
            {
                return;
            }

            IsComplete = true;
        }

        public void Clear()
        {
            GameData.DailyQuests.DeleteModelProgressCounter(_questId);
            Dispose();
        }

        protected void TryToIncreaseCounter(int increment = 1)
        {
            // With a required value of 5, a counter of 4 and an increment of 3 give min(7, 5) = 5
            // and set IsUpdated; a counter already at 5 stays 5 and leaves IsUpdated unchanged.
            int newCounter = Mathf.Min(Counter + increment, Description.RequiredCounterValue);
            if (newCounter != Counter)
            {
                IsUpdated = true;
            }

            Counter = newCounter;
        }

        public void PurchaseQuest()
        {
            Counter = Description.RequiredCounterValue;
            ApplyProgress();
        }

        public void Dispose()
        {
            GameController.RoundStarted -= OnRoundStartedInternal;
            GameController.RoundFinished -= OnRoundFinished;
        }
    }
}
