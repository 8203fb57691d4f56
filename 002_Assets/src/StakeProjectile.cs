/*
 * Stake projectile that sticks to a hit monster's Mouth with physics simulation off, and falls
 * back to the base handling when its transform is gone.
 */
using Assets.Scripts.Player.Weapons;
using UnityEngine;

public class StakeProjectile : ThrowableProjectile
{
    protected override WeaponType OwningWeaponType => WeaponType.StakeGun;

    protected override void DestroyProjectile(Monster monster)
    {
        if (CachedTransform)
        {
            CachedTransform.parent = monster.Mouth.transform;
            Rigidbody.simulated = false;
        }
        else
        {
            base.DestroyProjectile(monster);
        }
    }
}
