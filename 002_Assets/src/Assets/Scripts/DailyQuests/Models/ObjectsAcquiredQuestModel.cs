/*
 * Counts chests opened during a round whose contents match the quest description's
 * AcquirableObjectType mask, listening to ChestScript.Opened only between round start and round
 * finish.
 */
using Assets.Scripts.Player.Weapons;

namespace Assets.Scripts.DailyQuests.Models
{
    public sealed class ObjectsAcquiredQuestModel : DailyQuestModel
    {
        public ObjectsAcquiredQuestModel(int questId) : base(questId)
        {
        }

        protected override void OnRoundStarted()
        {
            ChestScript.Opened += ChestScriptOnOpened;
        }

        protected override void OnRoundFinished()
        {
            ChestScript.Opened -= ChestScriptOnOpened;
            ApplyProgress();
        }

        private void ChestScriptOnOpened(ChestScript chest, CharacterController character, WeaponType weaponType)
        {
            // Every opened chest sets the Chest flag, and a weapon inside adds bit 1 <<
            // weaponType; Sword (4), for example, adds 16. The counter rises when any of these
            // bits overlaps the quest's mask.
            var acquiredObject = AcquirableObjectType.Chest;

            if (weaponType != WeaponType.None)
            {
                acquiredObject |= (AcquirableObjectType) (1 << (int) weaponType);
            }

            if ((acquiredObject & Description.AcquirableObjectType) != 0)
            {
                TryToIncreaseCounter();
            }
        }
    }
}
