namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class BouldersDestroyedQuestModel : EventCounterQuestModel<BoulderScript>
    {
        public BouldersDestroyedQuestModel(int questId)
            : base(questId, count => BoulderScript.Destroyed += count, count => BoulderScript.Destroyed -= count)
        {
        }
    }
}
