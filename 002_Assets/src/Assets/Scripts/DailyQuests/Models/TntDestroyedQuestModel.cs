/*
 * Counts progress for a daily quest on TntScript.Destroyed, passing the base the lambdas that
 * attach and detach a handler on it.
 */
namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class TntDestroyedQuestModel : EventCounterQuestModel<TntScript>
    {
        public TntDestroyedQuestModel(int questId)
            : base(questId, handler => TntScript.Destroyed += handler, handler => TntScript.Destroyed -= handler)
        {
        }
    }
}
