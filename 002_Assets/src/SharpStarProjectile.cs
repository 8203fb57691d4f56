/*
 * A follower projectile that is pushed by its force when initialized and destroyed after its first
 * attack.
 */
using UnityEngine;

public class SharpStarProjectile : FollowerProjectile
{
    public override void Initialize(FlyingFollower follower, bool isUltimate)
    {
        if (isUltimate)
        {
            // Int Random.Range excludes its maximum, so ultimate shots get a vertical jitter from
            // -100 to 99 added to _force.
            _force = _force + new Vector2(0, Random.Range(-100, 100));
        }

        GetComponent<Rigidbody2D>().AddForce(_force);
        base.Initialize(follower, isUltimate);
    }

    protected override void Attack(Monster monster)
    {
        base.Attack(monster);
        Destroy(gameObject);
    }
}
