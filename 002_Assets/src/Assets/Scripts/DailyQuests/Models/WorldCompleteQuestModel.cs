/*
 * Counts completions of the world named in the quest description. It listens to
 * LevelController.WorldComplete only between round start and round finish, then applies progress.
 */
using Assets.Scripts.Game;

namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class WorldCompleteQuestModel : DailyQuestModel
    {
        public WorldCompleteQuestModel(int questId) : base(questId)
        {
        }

        protected override void OnRoundStarted()
        {
            LevelController.WorldComplete += LevelControllerOnWorldComplete;
        }

        protected override void OnRoundFinished()
        {
            LevelController.WorldComplete -= LevelControllerOnWorldComplete;
            ApplyProgress();
        }

        private void LevelControllerOnWorldComplete(WorldName worldName)
        {
            // Completing any other world leaves the counter unchanged.
            if (worldName == Description.WorldName)
            {
                TryToIncreaseCounter();
            }
        }
    }
}
