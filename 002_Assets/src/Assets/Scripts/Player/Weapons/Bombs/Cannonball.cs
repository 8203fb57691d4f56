/*
 * Fires a cannonball that detonates when it hits a monster or, failing that, after _lifetime.
 * Explode runs only once. It queues the hide, the removal and one explosion per offset, and hands
 * the shot back to the weapon straight away. SetupExplosion must be called before detonation,
 * because Explode reads the offsets, controller and weapon it stores.
 */
using Assets.Scripts.Enviroment;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons.Bombs
{
    public class Cannonball : MonoBehaviour
    {
        [SerializeField]
        private Transform _transform;
        [SerializeField]
        private Explosion _explosionPrefab;
        [SerializeField]
        private Vector3 _detonationOffset;
        [SerializeField]
        private float _lifetime;
        [SerializeField]
        private float _timeout;
        [SerializeField]
        private Vector2 _applicableForce;
        [SerializeField]
        private AudioSource _audioSource;

        private CharacterController _characterController;
        private float[] _explostionOffsets;
        private CannonWeapon _weapon;

        private void Start()
        {
            GetComponent<Rigidbody2D>().AddForce(_applicableForce);
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
            gameObject.AddComponent<DayNightSpritesController>();
            // Fallback detonation for a ball that never hits a monster.
            Extentions.MonoSingleton<Services.CoroutinesHolder>.Instance.AfterSeconds(_lifetime, () =>
            {
                Explode();
            });
        }

        public void SetupExplosion(CharacterController characterController, float[] explostionOffsets, CannonWeapon weapon)
        {
            _characterController = characterController;
            _explostionOffsets = explostionOffsets;
            _weapon = weapon;
        }

        /// <summary>
        /// Guards Explode so that the collision and the fallback timer cannot both detonate the
        /// ball.
        /// </summary>
        bool _isDetonated;

        private void Explode()
        {
            if(_isDetonated)
            {
                return;
            }
            _isDetonated = true;
            // These delays count from detonation, not from launch: with _timeout 1 and _lifetime
            // 3, a ball exploding at 0.5 seconds hides at 1.5 and is destroyed at 3.5.
            Extentions.MonoSingleton<Services.CoroutinesHolder>.Instance.AfterSeconds(_timeout, () =>
            {
                GetComponent<SpriteRenderer>().enabled = false;
                GetComponent<CircleCollider2D>().enabled = false;
            });
            Extentions.MonoSingleton<Services.CoroutinesHolder>.Instance.AfterSeconds(_lifetime, () =>
            {
                Destroy(gameObject);
            });

            foreach (var explostionTimeOffset in _explostionOffsets)
            {
                Extentions.MonoSingleton<Services.CoroutinesHolder>.Instance.AfterSeconds(_timeout + explostionTimeOffset, () =>
                {
                    if (_characterController == null)
                    {
                        return;
                    }
                    Explosion explosion = Instantiate(_explosionPrefab, _transform.position + _detonationOffset, Quaternion.identity);

                    if (explosion != null)
                    {
                        explosion.Source = _characterController.gameObject;
                    }
                });
            }

            // The weapon gets its projectile back at the moment of detonation, before any
            // explosion spawns.
            _weapon.RestoreProjectile();
        }

        private void OnCollisionEnter2D(Collision2D coll)
        {
            if ((coll.gameObject.layer == (int)Consts.Layers.TriggerLayerIndex) ||
                (coll.gameObject.layer == (int)Consts.Layers.ProjectileLayerIndex))
            {
                // Stops the ball in place so the explosions appear where it struck; unlike the
                // bombs, it is not parented to the monster.
                GetComponent<CircleCollider2D>().enabled = false;
                GetComponent<Rigidbody2D>().velocity *= 0;
                GetComponent<Rigidbody2D>().isKinematic = true;
                Explode();
            }
        }
    }
}
