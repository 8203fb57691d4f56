namespace Assets.Scripts.DailyQuests.Models
{
    /// <summary>
    /// Counts the hero's dashes in rounds.
    /// </summary>
    public sealed class DashesQuestModel : EventCounterQuestModel<CharacterController>
    {
        public DashesQuestModel(int questId)
            : base(questId, count => GameController.PlayerDashed += count, count => GameController.PlayerDashed -= count)
        {
        }
    }
}
