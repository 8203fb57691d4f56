namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class BridgesDestroyedQuestModel : EventCounterQuestModel<BridgeScript>
    {
        public BridgesDestroyedQuestModel(int questId)
            : base(questId, count => BridgeScript.Destroyed += count, count => BridgeScript.Destroyed -= count)
        {
        }
    }
}
