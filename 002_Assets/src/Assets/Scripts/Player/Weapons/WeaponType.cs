/*
 * Weapon kinds. Numbers after None start at 4, and DeathType copies each value, so changing a
 * number here also changes the matching DeathType.
 */
namespace Assets.Scripts.Player.Weapons
{
    // Sword..Cannon follow the bit order of DailyQuests.AcquirableObjectType (1 << type).
    public enum WeaponType
    {
        /// <summary>
        /// None adds no bit in ObjectsAcquiredQuestModel.
        /// </summary>
        None = 0,
        Sword = 4,
        Axe = 5,
        Knives = 6,
        Bomb = 7,
        Flail = 8,
        Hammer = 9,
        Lance = 10,
        ThrowingSpears = 11,
        Shurikens = 12,
        Rockets = 13,
        Pistol = 14,
        Blunderbuss = 15,
        Cannon = 16,
        Scythe = 17,
        StakeGun = 18,
        Grenade = 19,
        Rocket = 20,
    }
}
