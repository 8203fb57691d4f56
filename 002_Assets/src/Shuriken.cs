/*
 * Shuriken projectile that sticks to the monster it hits.
 */
using Assets.Scripts.Player.Weapons;
using UnityEngine;

public class Shuriken : ThrowableProjectile
{
    [SerializeField] private Animator _animator;
    protected override WeaponType OwningWeaponType => WeaponType.Shurikens;

    protected override void DestroyProjectile(Monster monster)
    {
        if (CachedTransform)
        {
            // While its transform exists, the shuriken is parented to the monster's Mouth,
            // switched to the Idle animation and taken out of the physics simulation so it moves
            // with the monster; otherwise the base handling runs.
            CachedTransform.parent = monster.Mouth.transform;
            if (_animator != null)
            {
                _animator.Play("Idle");
            }
            Rigidbody.simulated = false;
        }
        else
        {
            base.DestroyProjectile(monster);
        }
    }
}
