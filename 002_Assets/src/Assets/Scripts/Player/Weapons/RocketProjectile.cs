/*
 * Drives a rocket that gets a start force, is pushed by a steady force for a set fly time, and
 * turns to face its velocity every frame. It detonates on timeout, on entering certain layers, or
 * when the linked ProjectileDestroyer reports it has left view. Detonation freezes the rocket and
 * hides its sprite. It then spawns an explosion credited to the weapon's owner, notifies the
 * weapon, stops the particles and destroys the object two seconds later. The _isDetonated flag
 * turns every later call into a no-op.
 */
using Assets.Scripts.Enviroment;
using Assets.Scripts.Extentions;
using UnityEngine;
using Assets.Scripts.Services;

namespace Assets.Scripts.Player.Weapons
{
    /// <summary>
    /// Passes the off-screen event of the object it sits on to the linked rocket, so a rocket that
    /// flies out of view still detonates.
    /// </summary>
    public class ProjectileDestroyer : MonoBehaviour
    {
        [SerializeField] private RocketProjectile _projectile;

        void OnBecameInvisible()
        {
            _projectile.Detonate();
        }
    }
    
    public class RocketProjectile : MonoBehaviour
    {
        public GameObject Source { get; set; }
        [SerializeField] private float _lifeTime;
        [SerializeField] private float _flyTime;
        private float _lifeTimer;
        public AudioClip HitSound;
        private Transform _monsterTransform;
        private Transform _transform;
        private Rigidbody2D _rigidBody;
        private Vector3 _hitPos;
        private bool _isHit;
        private float _x;
        private float _y;
        [SerializeField] private float _damage;
        public Rockets Weapon;
        [SerializeField] private Explosion _explosionPrefab;
        [SerializeField] private Vector3 _detonationOffset;
        private Vector2 _velocityVector;
        [SerializeField]private Vector2 _force;
        [SerializeField] private Vector2 _startForce;
        public float[] ExplosionTimeOffsets;
        [SerializeField] private ParticleSystem _particles;
        private bool _isDetonated;
        [SerializeField] private SpriteRenderer _rocketSprite;

        void Awake()
        {
            _transform = transform;
            _rigidBody = GetComponent<Rigidbody2D>();
        }

        void Start()
        {
            _rigidBody.AddForce(_startForce);
            gameObject.AddComponent<DayNightSpritesController>();
        }

        void Update()
        {
            _velocityVector = _rigidBody.velocity;
            _velocityVector.Normalize();
            // Acos of the normalized y component is the angle from straight up; for example, y = 0
            // gives 90 - 90 = 0 degrees, and straight up (y = 1) gives -90.
            _transform.localRotation = Quaternion.AngleAxis(Mathf.Acos(_velocityVector.y) * Mathf.Rad2Deg - 90, Vector3.back);
            _lifeTimer += Time.deltaTime;
            // Thrust is added only during the first _flyTime seconds, after which the rocket
            // coasts.
            if (_lifeTimer < _flyTime)
            {
                _rigidBody.AddForce(_force);
            }
            // The timeout detonation is the fallback when nothing is hit and the rocket never
            // leaves view.
            if (_lifeTimer > _lifeTime && false == _isDetonated)
            {
                Detonate();
            }
        }

        void OnTriggerEnter2D(Collider2D myTrigger)
        {
            // Only these layers detonate the rocket; triggers on other layers are passed through.
            if (myTrigger.gameObject.layer == 9 || myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == (int)Consts.Layers.TriggerInteraction || myTrigger.gameObject.layer == 27)
            {
                if (false == _isDetonated)
                {
                    Detonate();
                }
            }
        }

        public void Detonate()
        {
            if (_isDetonated)
            {
                return;
            }
            // The flag is set before any side effect, so trigger, timeout and off-screen calls in
            // the same frame spawn only one explosion.
            _isDetonated = true;
            // The collider is disabled and the body zeroed and made kinematic, so the dead rocket
            // stays put and triggers nothing while it waits to be destroyed.
            GetComponent<BoxCollider2D>().enabled = false;
            GetComponent<Rigidbody2D>().velocity *= 0;
            GetComponent<Rigidbody2D>().isKinematic = true;
            _rocketSprite.enabled = false;
            var explosion = Instantiate(_explosionPrefab, _transform.position + _detonationOffset, Quaternion.identity);
            if (explosion)
            {
                explosion.Source = Weapon.Owner.gameObject;
            }
            Weapon.RestoreProjectile();
            _particles.Stop();
            // The delay keeps the object alive while particles already emitted before Stop play
            // out.
            Destroy(gameObject, 2f);
        }
    }
}
