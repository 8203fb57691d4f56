/*
 * Counts progress for a daily quest on BridgeScript.Destroyed, passing the base the lambdas that
 * add and remove a handler on that static event.
 */
namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class BridgesDestroyedQuestModel : EventCounterQuestModel<BridgeScript>
    {
        public BridgesDestroyedQuestModel(int questId)
            : base(questId, handler => BridgeScript.Destroyed += handler, handler => BridgeScript.Destroyed -= handler)
        {
        }
    }
}
