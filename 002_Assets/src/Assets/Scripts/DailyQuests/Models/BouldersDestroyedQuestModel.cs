namespace Assets.Scripts.DailyQuests.Models
{
    /// <summary>
    /// Counts the boulders destroyed in rounds.
    /// </summary>
    public sealed class BouldersDestroyedQuestModel : EventCounterQuestModel<BoulderScript>
    {
        public BouldersDestroyedQuestModel(int questId)
            : base(questId, count => BoulderScript.Destroyed += count, count => BoulderScript.Destroyed -= count)
        {
        }
    }
}
