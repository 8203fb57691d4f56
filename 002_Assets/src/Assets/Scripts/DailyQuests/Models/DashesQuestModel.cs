/*
 * Counts progress for a daily quest on GameController.PlayerDashed, passing the base the lambdas
 * that attach and detach a handler on it.
 */
namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class DashesQuestModel : EventCounterQuestModel<CharacterController>
    {
        public DashesQuestModel(int questId)
            : base(questId, handler => GameController.PlayerDashed += handler, handler => GameController.PlayerDashed -= handler)
        {
        }
    }
}
