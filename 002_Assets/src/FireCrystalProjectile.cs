/*
 * Adds a one-time push and self-destruction on hit to the base follower projectile.
 */
using Assets.Scripts.Services;
using UnityEngine;

public class FireCrystalProjectile : FollowerProjectile
{
    public override void Initialize(FlyingFollower follower, bool isUltimate)
    {
        // The serialized force is applied once, before the base class binds the follower and
        // schedules destruction.
        GetComponent<Rigidbody2D>().AddForce(_force);
        
        base.Initialize(follower, isUltimate);
    }

    protected override void Attack(Monster monster)
    {
        base.Attack(monster);
        
        
        // The projectile removes itself after forwarding a hit.
        Destroy(gameObject);
    }
}
