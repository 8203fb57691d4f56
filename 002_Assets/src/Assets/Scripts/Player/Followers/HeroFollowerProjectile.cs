/*
 * Follower projectile that flies under a serialized force, starts at an offset from its follower,
 * and on trigger contact with a living Monster on layer 21 or 9 passes the attack to that
 * follower.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
    public class HeroFollowerProjectile : MonoBehaviour
    {
        [SerializeField]
        protected float _lifeTime;

        protected Follower _follower;

        [SerializeField]

        protected Vector2 _force;
        protected Rigidbody2D _rigidBody;
        protected Transform _transform;

        void Awake()
        {
            _rigidBody = GetComponent<Rigidbody2D>();
            _transform = GetComponent<Transform>();

            // The force is applied in Awake, so it acts on instantiation, before Initialize is
            // called.
            _rigidBody.AddForce(_force);
        }
        public virtual void Initialize(Follower follower)
        {
            _follower = follower;
            // Adds rather than assigns, so the prefab's own position becomes an offset from the
            // follower.
            _transform.position += _follower.CachedTransform.position;

            Destroy(gameObject, _lifeTime);
        }
        protected virtual void Attack(Monster monster)
        {
            _follower.Attack(monster);
        }
        protected virtual void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
            {
                if (myTrigger.gameObject.GetComponent<Monster>())
                {
                    var monster = myTrigger.gameObject.GetComponent<Monster>();

                    if (monster != null && !monster.IsDead)
                    {
                        Attack(monster);
                    }
                }
            }
        }
    }
}
