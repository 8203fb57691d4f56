namespace Assets.Scripts.DailyQuests.Models
{
    /// <summary>
    /// Counts the hero's dashes in rounds.
    /// </summary>
    public sealed class DashesQuestModel : DailyQuestModel
    {
        public DashesQuestModel(int questId) : base(questId)
        {
        }

        protected override void OnRoundStarted()
        {
            GameController.PlayerDashed += PlayerOnDashed;
        }

        protected override void OnRoundFinished()
        {
            GameController.PlayerDashed -= PlayerOnDashed;
            ApplyProgress();
        }

        private void PlayerOnDashed(CharacterController character)
        {
            TryToIncreaseCounter();
        }
    }
}
