/*
 * A projectile spawned by a FlyingFollower. It forwards hits on living monsters to that follower's
 * Attack.
 */
using UnityEngine;

public class FollowerProjectile
    : MonoBehaviour
{
    private const int MonsterColliderLayer = 21;
    private const int MonsterLayer = 9;

    [SerializeField] private float _lifeTime;
    
    protected FlyingFollower _follower;

    [SerializeField] protected Vector2 _force;

    /// <summary>
    /// Must be called after spawning. Until then _follower is unset and no timed destruction is
    /// scheduled.
    /// </summary>
    public virtual void Initialize(FlyingFollower follower, bool isUltimate)
    {
        _follower = follower;
        Destroy(gameObject, _lifeTime);
    }

    protected virtual void Attack(Monster monster)
    {
        _follower.Attack(monster);
    }

    private void OnTriggerEnter2D(Collider2D myTrigger)
    {
        // Only objects on these two layers that carry a Monster component and are not dead are
        // passed to Attack.
        if (myTrigger.gameObject.layer == MonsterColliderLayer || myTrigger.gameObject.layer == MonsterLayer)
        {
            if (myTrigger.gameObject.GetComponent<Monster>())
            {
                Monster monster = myTrigger.gameObject.GetComponent<Monster>();
                if (monster != null && !monster.IsDead)
                {
                    Attack(monster);
                }
            }
        }
    }
}
