/*
 * A thrown spear that flies under physics, turns to face its direction of travel and sticks where
 * it lands. Awake gives it a single push from _force, and Update turns it every frame from its
 * velocity until a hit, then destroys it once LifeTimer passes LifeTime. On a trigger, a
 * World-layer object makes it stick and freeze; a monster makes it call back SpearsWeapon.Attack,
 * play HitSound and lodge in the monster's Mouth if the monster survives; an interaction trigger
 * gets a "Trig" message. SpearsWeapon must be set by the launcher right after Instantiate, before
 * any hit can occur.
 */
using System;
using Assets.Scripts.Enviroment;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public class ThrowingSpearProjectile : MonoBehaviour
    {
        private Transform _monsterTransform;
        private Transform _transform;
        private Rigidbody2D _rigidBody;
        private Vector3 _hitPos;
        private bool _isHit;
        private float _x;
        private float _y;

        private Vector2 _velocityVector;
        [SerializeField] float LifeTime;
        /// <summary>
        /// Seconds the spear has existed, counted up in Update and compared against LifeTime.
        /// </summary>
        float LifeTimer = 0;

        [SerializeField]
        private Vector2 _force;
        [SerializeField]
        private float _damage;
        public AudioClip HitSound;
        public ThrowingSpears SpearsWeapon;

        public GameObject Source { get; set; }

        private void Awake()
        {
            _transform = transform;
            _rigidBody = GetComponent<Rigidbody2D>();
            // Applied once, during Instantiate, so the launch impulse comes only from this
            // serialized vector.
            _rigidBody.AddForce(_force);
            gameObject.AddComponent<DayNightSpritesController>();
        }

        private void Start()
        {
        }

        private void OnEnable()
        {
            // A spear that is enabled again after its timer has started is destroyed at once.
            if (LifeTimer > 0)
            {
                Destroy(gameObject);
            }
        }

        private void Update()
        {
            if (!_isHit)
            {
                _velocityVector = _rigidBody.velocity;
                _velocityVector.Normalize();
                // The angle comes only from the normalized y component, in 0 to 180 degrees:
                // flying straight up gives 0, flying horizontally gives 90, and it turns about
                // Vector3.back.
                _transform.localRotation = Quaternion.AngleAxis(Mathf.Acos(_velocityVector.y) * Mathf.Rad2Deg, Vector3.back);
            }
            LifeTimer += Time.deltaTime;
            if (LifeTimer > LifeTime)
            {
                Destroy(gameObject);
            }
        }

        private void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if (!_isHit)
            {
                if (myTrigger.gameObject.layer == 8)  // World layer id
                {
                    // Parenting makes the stuck spear move with whatever it hit.
                    _transform.parent = myTrigger.gameObject.transform;
                    // Turning off simulation freezes the spear in place and stops velocity
                    // changes, and _isHit then stops the rotation in Update.
                    _rigidBody.simulated = false;
                    _isHit = true;
                    // Without the collider, no further triggers reach this spear after it sticks.
                    GetComponent<PolygonCollider2D>().enabled = false;
                    return;
                }
                if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)   // maneaters layer
                {
                    var monster = myTrigger.gameObject.GetComponent<Monster>();
                    if (monster == null || monster.IsDead)
                    {
                        return;
                    }

                    // Damage is dealt by the weapon, at the weapon's current level, and not by
                    // this projectile.
                    SpearsWeapon.Attack(monster);
                    if (!GameData.Settings.IsSoundsTurnedOff)
                    {
                        GetComponent<AudioSource>().PlayOneShot(HitSound);
                    }
                    // If this hit killed the monster or it has disappeared, the spear does not
                    // stick and keeps flying under physics.
                    if (monster.IsDisappeared || monster.IsDead)
                    {
                        return;
                    }
                    else if (_transform)
                    {
                         // Lodging in the monster's Mouth makes the spear follow that part of the
                         // monster.
                         _transform.parent = monster.Mouth.transform;
                        _rigidBody.simulated = false;
                        _isHit = true;
                        GetComponent<PolygonCollider2D>().enabled = false;
                    }
                }
                else if (myTrigger.gameObject.layer == (int)Consts.Layers.TriggerInteraction)   // Ice block
                {
                    myTrigger.gameObject.SendMessage("Trig");
                }
            }
        }
    }
}
