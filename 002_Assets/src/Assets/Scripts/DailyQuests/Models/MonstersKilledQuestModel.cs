/*
 * Counts monster deaths during a round. It subscribes to the static Monster.Died event at round
 * start, then unsubscribes and applies progress at round finish; the killer and the death type are
 * not checked.
 */
using UnityEngine;

namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class MonstersKilledQuestModel : DailyQuestModel
    {
        public MonstersKilledQuestModel(int questId) : base(questId)
        {
        }

        protected override void OnRoundStarted()
        {
            Monster.Died += MonsterOnDied;
        }

        protected override void OnRoundFinished()
        {
            Monster.Died -= MonsterOnDied;
            ApplyProgress();
        }

        private void MonsterOnDied(Monster monster, GameObject source, DeathType deathType)
        {
            TryToIncreaseCounter();
        }
    }
}
