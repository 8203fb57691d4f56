namespace Assets.Scripts.DailyQuests.Models
{
    /// <summary>
    /// Counts the TNT barrels destroyed in rounds.
    /// </summary>
    public sealed class TntDestroyedQuestModel : DailyQuestModel
    {
        public TntDestroyedQuestModel(int questId) : base(questId)
        {
        }

        protected override void OnRoundStarted()
        {
            TntScript.Destroyed += TntOnDestroyed;
        }

        protected override void OnRoundFinished()
        {
            TntScript.Destroyed -= TntOnDestroyed;
            ApplyProgress();
        }

        private void TntOnDestroyed(TntScript tnt)
        {
            TryToIncreaseCounter();
        }
    }
}
