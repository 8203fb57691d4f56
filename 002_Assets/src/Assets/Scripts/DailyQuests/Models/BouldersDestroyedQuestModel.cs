/*
 * Counts progress for a daily quest on BoulderScript.Destroyed, passing the base the lambdas that
 * add and remove a handler on that static event.
 */
namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class BouldersDestroyedQuestModel : EventCounterQuestModel<BoulderScript>
    {
        public BouldersDestroyedQuestModel(int questId)
            : base(questId, handler => BoulderScript.Destroyed += handler, handler => BoulderScript.Destroyed -= handler)
        {
        }
    }
}
