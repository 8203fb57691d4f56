/*
 * Counts one step per finished round. Nothing is watched during play, and progress is applied
 * right after the increase.
 */
namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class RoundsPlayedQuestModel : DailyQuestModel
    {
        public RoundsPlayedQuestModel(int questId) : base(questId)
        {
        }

        protected override void OnRoundStarted()
        {
        }

        protected override void OnRoundFinished()
        {
            TryToIncreaseCounter();
            ApplyProgress();
        }
    }
}
