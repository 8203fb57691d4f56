namespace Assets.Scripts.DailyQuests.Models
{
    /// <summary>
    /// Counts the rounds played.
    /// </summary>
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
