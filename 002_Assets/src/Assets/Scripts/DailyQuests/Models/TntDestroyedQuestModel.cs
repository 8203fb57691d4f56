namespace Assets.Scripts.DailyQuests.Models
{
    /// <summary>
    /// Counts the TNT barrels destroyed in rounds.
    /// </summary>
    public sealed class TntDestroyedQuestModel : EventCounterQuestModel<TntScript>
    {
        public TntDestroyedQuestModel(int questId)
            : base(questId, count => TntScript.Destroyed += count, count => TntScript.Destroyed -= count)
        {
        }
    }
}
