namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class TntDestroyedQuestModel : EventCounterQuestModel<TntScript>
    {
        public TntDestroyedQuestModel(int questId)
            : base(questId, count => TntScript.Destroyed += count, count => TntScript.Destroyed -= count)
        {
        }
    }
}
