/*
 * A projectile reported as Blunderbuss that only removes its own game object when destroyed.
 */
using Assets.Scripts.Player.Weapons;

public class BlunderbussBullet : ThrowableProjectile
{
    protected override WeaponType OwningWeaponType
    {
        get { return WeaponType.Blunderbuss; }
    }

    protected override void DestroyProjectile(Monster monster)
    {
        Destroy(gameObject);
    }
}
