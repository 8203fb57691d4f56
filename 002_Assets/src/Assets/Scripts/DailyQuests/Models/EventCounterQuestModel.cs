/*
 * Generic quest model that counts one step per occurrence of an event, given delegates that add
 * and remove its handler. It subscribes at round start; at round finish it unsubscribes and calls
 * ApplyProgress, so only events inside a round count.
 */
using System;

namespace Assets.Scripts.DailyQuests.Models
{
    public abstract class EventCounterQuestModel<T> : DailyQuestModel
    {
        private readonly Action<Action<T>> _subscribe;
        private readonly Action<Action<T>> _unsubscribe;

        protected EventCounterQuestModel(int questId, Action<Action<T>> subscribe, Action<Action<T>> unsubscribe) : base(questId)
        {
            _subscribe = subscribe;
            _unsubscribe = unsubscribe;
        }

        protected override void OnRoundStarted()
        {
            _subscribe(OnEvent);
        }

        protected override void OnRoundFinished()
        {
            _unsubscribe(OnEvent);
            ApplyProgress();
        }

        /// <summary>
        /// The event argument is ignored, and each call is one attempt to raise the counter.
        /// </summary>
        private void OnEvent(T sender)
        {
            TryToIncreaseCounter();
        }
    }
}
