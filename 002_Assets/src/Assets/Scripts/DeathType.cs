/*
 * Lists the causes of a monster's death, which Monster.Died carries and DeathEffect.Apply
 * receives.
 */
using Assets.Scripts.Player.Weapons;

namespace Assets.Scripts
{
    // Weapon deaths share the numbers of WeaponType (ExtentionMethods.ToDeathType).
    public enum DeathType
    {
        None = WeaponType.None,
        Sword = WeaponType.Sword,
        Axe = WeaponType.Axe,
        Knives = WeaponType.Knives,
        Bomb = WeaponType.Bomb,
        Flail = WeaponType.Flail,
        Hammer = WeaponType.Hammer,
        Lance = WeaponType.Lance,
        ThrowingSpears = WeaponType.ThrowingSpears,
        Shurikens = WeaponType.Shurikens,
        Rockets = WeaponType.Rockets,
        Pistol = WeaponType.Pistol,
        Blunderbuss = WeaponType.Blunderbuss,
        Cannon = WeaponType.Cannon,
        Scythe = WeaponType.Scythe,
        StakeGun = WeaponType.StakeGun,
        Grenade = WeaponType.Grenade,
        Rocket = WeaponType.Rocket,
        /// <summary>
        /// Causes other than weapons start at 100, above the highest WeaponType value (20), so a
        /// cast weapon never matches them. Weapon numbers must stay below 100.
        /// </summary>
        Windmill = 100,
        TnT = 101,
        Abyss = 102,
    }
}
