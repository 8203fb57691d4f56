/*
 * Fires a volley of three projectiles, one from each of three prefabs, from the follower's
 * position. It can keep shooting on a cooldown through the base class's coroutine pointer.
 */
using Assets.Scripts.Services;
using UnityEngine;

public class FireCrystal : FlyingFollower
{
    [SerializeField] private FollowerProjectile _fireBall1;
    [SerializeField] private FollowerProjectile _fireBall2;
    [SerializeField] private FollowerProjectile _fireBall3;

    public override void Shot(bool repeat, bool ultimate)
    {
        var projectTile1 =
            Instantiate(_fireBall1, Transform.position, Quaternion.identity);

        // Each projectile is bound to this follower, so its hits go to this follower's Attack.
        projectTile1.Initialize(this, ultimate);
        
        var projectTile2 =
            Instantiate(_fireBall2, Transform.position, Quaternion.identity);

        projectTile2.Initialize(this, ultimate);
        
        var projectTile3 =
            Instantiate(_fireBall3, Transform.position, Quaternion.identity);

        projectTile3.Initialize(this, ultimate);

        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_shotSound);
        }

        if (repeat)
        {
            // Repeated volleys pass ultimate as false, so only the first volley can be ultimate.
            // Repeats keep going every _shotCooldown seconds through _coroutinePointer.
            CoroutinesHolder.AfterSeconds(ref _coroutinePointer, _shotCooldown, delegate { Shot(true, false); });
        }
    }
}
