/*
 * Flies an axe forward from the character, then pulls it back and destroys it when it arrives.
 * Start pushes and spins the axe. Update watches the axe's offset from the character and switches
 * it to a homing return in three cases: it goes past _attackDistance, it falls behind the
 * character, or a bounce timer ends. Hitting a monster deals damage without stopping the flight,
 * while shields and interaction triggers knock the axe upward first. Initialize must run before
 * the first Update, which reads the character's position.
 */
using Assets.Scripts.Enviroment;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons.Axes
{
    public class AxeProjectile : MonoBehaviour
    {
        public float VertForce;
        public float LifeTime;
        public AudioClip HitSound;
        public float Damage;
        private Rigidbody2D _rigidbody;
        private Transform _transform;

        private float _dashTime = 0.0f;
        private float _speed = 0.0f;
        public float Acceleration;

        private Quaternion _startRotation;
        /// <summary>
        /// True while the axe is on its outward flight; once false, Update moves it back toward the
        /// character every frame.
        /// </summary>
        private bool _goF;

        [SerializeField]
        private float _attackDistance;

        private CharacterController _character;
        private System.Action<AxeProjectile> _onDestroyedCallback;
        [SerializeField]
        private AudioSource _audioSource;

        public void Initialize(CharacterController character, System.Action<AxeProjectile> onDestroyedCallback)
        {
            _character = character;
            _onDestroyedCallback = onDestroyedCallback;
        }

        private void Start()
        {
            _transform = GetComponent<Transform>();
            _rigidbody = GetComponent<Rigidbody2D>();
            _rigidbody.AddForce(new Vector2(VertForce, 0));
            _rigidbody.AddTorque(-1000);

            _startRotation = _transform.rotation;
            _goF = true;

            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }

            gameObject.AddComponent<DayNightSpritesController>();
        }

        private void Update()
        {
            Vector3 direction = _character.CachedTransform.position - _transform.position;

            // direction runs from the axe to the character, so -direction.x is how far the axe is
            // to the right of it; each frame this holds, the axe is stopped and squared up, and
            // another delayed switch to return is queued.
            if (-direction.x > _attackDistance)
            {
                _rigidbody.velocity = Vector2.zero;
                _rigidbody.freezeRotation = true;
                _transform.rotation = _startRotation;
                CoroutinesHolder.Instance.AfterSeconds(0.2f, () =>
                {
                    _goF = false;
                });
            }

            // Once the character is more than 1 unit to the right of the axe, the return starts at
            // once, without the delay.
            if (direction.x > 1.0f)
            {
                _goF = false;
            }

            if (!_goF)
            {
                if (!_rigidbody.isKinematic)
                {
                    _rigidbody.isKinematic = true;
                }

                // Estimated time left to reach the character at the current speed: at distance 0.1
                // and speed 8 it is sqrt(0.025), about 0.16, which is under 0.2, so the axe is
                // removed. While _speed is still 0 the float division gives infinity, so the first
                // returning frame never destroys it.
                _dashTime = Mathf.Sqrt(2.0f * direction.magnitude / _speed);
                _speed += Acceleration * Time.deltaTime;
                _transform.position += direction.normalized * Time.deltaTime * _speed;

                if (_dashTime <= 0.2f)
                {
                    Destroy(gameObject);
                    _onDestroyedCallback.SafeInvoke(this);
                }

                return;
            }
        }

        private void Bounce()
        {
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                GetComponent<AudioSource>().PlayOneShot(HitSound);
            }

            _rigidbody.fixedAngle = true;
            _rigidbody.velocity = Vector2.zero;
            _rigidbody.gravityScale = 3;
            // Integer Random.Range excludes the upper bound, so the kick is -300..299 sideways and
            // 400..799 upward; with gravity at 3 the axe arcs, then homes back after 1.2 seconds.
            int vectorX = Random.Range(-300, 300);
            int vectorY = Random.Range(400, 800);
            _rigidbody.AddForce(new Vector2(vectorX, vectorY));
            CoroutinesHolder.Instance.AfterSeconds(1.2f, () =>
            {
                _goF = false;
            });
        }

        private void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if (myTrigger.gameObject.CompareTag("Shield"))
            {
                Bounce();
                return;
            }

            // On monster layers the damage is credited to the character and the axe keeps flying,
            // unlike the shield and interaction cases, which bounce it.
            if ((myTrigger.gameObject.layer == (int) Consts.Layers.TriggerLayerIndex) ||
                (myTrigger.gameObject.layer == (int) Consts.Layers.ProjectileLayerIndex))
            {
                Monster m = myTrigger.gameObject.GetComponent<Monster>();
                if (m != null)
                {
                    m.ReceiveDamage(_character.gameObject, WeaponType.Axe, Damage);
                }

                if (!GameData.Settings.IsSoundsTurnedOff)
                {
                    GetComponent<AudioSource>().PlayOneShot(HitSound);
                }

                return;
            }

            if (myTrigger.gameObject.layer == (int) Consts.Layers.TriggerInteraction)
            {
                myTrigger.gameObject.SendMessage("Trig");
                Bounce();
            }
        }
    }
}
