/*
 * Pistol projectile that destroys its own game object when it hits a monster.
 */
using Assets.Scripts.Player.Weapons;
using UnityEngine;

public class PistolBullet : ThrowableProjectile
{
    protected override WeaponType OwningWeaponType => WeaponType.Pistol;

    protected override void DestroyProjectile(Monster monster)
    {
        Destroy(gameObject);
    }
}
