namespace Assets.Scripts.DailyQuests.Models
{
    /// <summary>
    /// Counts the boulders destroyed in rounds.
    /// </summary>
    public sealed class BouldersDestroyedQuestModel : DailyQuestModel
    {
        public BouldersDestroyedQuestModel(int questId) : base(questId)
        {
        }

        protected override void OnRoundStarted()
        {
            BoulderScript.Destroyed += BoulderOnDestroyed;
        }

        protected override void OnRoundFinished()
        {
            BoulderScript.Destroyed -= BoulderOnDestroyed;
            ApplyProgress();
        }

        private void BoulderOnDestroyed(BoulderScript boulder)
        {
            TryToIncreaseCounter();
        }
    }
}
