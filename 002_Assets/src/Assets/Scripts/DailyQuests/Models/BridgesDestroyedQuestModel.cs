namespace Assets.Scripts.DailyQuests.Models
{
    /// <summary>
    /// Counts the bridges destroyed in rounds.
    /// </summary>
    public sealed class BridgesDestroyedQuestModel : DailyQuestModel
    {
        public BridgesDestroyedQuestModel(int questId) : base(questId)
        {
        }

        protected override void OnRoundStarted()
        {
            BridgeScript.Destroyed += BridgeOnDestroyed;
        }

        protected override void OnRoundFinished()
        {
            BridgeScript.Destroyed -= BridgeOnDestroyed;
            ApplyProgress();
        }

        private void BridgeOnDestroyed(BridgeScript bridge)
        {
            TryToIncreaseCounter();
        }
    }
}
