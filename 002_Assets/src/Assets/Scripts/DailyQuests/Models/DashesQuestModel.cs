namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class DashesQuestModel : EventCounterQuestModel<CharacterController>
    {
        public DashesQuestModel(int questId)
            : base(questId, count => GameController.PlayerDashed += count, count => GameController.PlayerDashed -= count)
        {
        }
    }
}
