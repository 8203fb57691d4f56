/*
 * Plays an explosion effect and applies its damage. On Start it schedules its own destruction
 * after _lifetime seconds and plays its clip unless sounds are off. It then fires particles and
 * haptics for each enabled kind flag, and Update emits smoke once after 0.2 seconds of accumulated
 * frame time. The 2D trigger damages units on the unit, player or boss layers and sends messages
 * to objects tagged Tnt.
 */
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Units;
using UnityEngine;
using Assets.Scripts.Services;

namespace Assets.Scripts {
    [RequireComponent(typeof(AudioSource))]
    public class Explosion : MonoBehaviour {
        private bool _isParticlesPlayed;
        private Transform _transform;

        [SerializeField]
        private AudioSource _audioSource;
        [SerializeField]
        private float _lifetime;
        private float _curLifeTime;
        [SerializeField]
        private int _damage;
        [SerializeField]
        private bool _bombExplosion;
        [SerializeField]
        private bool _tntExplosion;
        [SerializeField]
        private bool _rocketExplosion;
        [SerializeField]
        private int _particlesNum;
        [SerializeField]
        private bool _smoke = true;

        public GameObject Source { get; set; }

        void Start()
        {
            _transform = GetComponent<Transform>();
            Destroy(gameObject, _lifetime);

            if (!GameData.Settings.IsSoundsTurnedOff) {
                _audioSource.PlayOneShot(_audioSource.clip);
            }


            // The kind flags are checked independently, so enabling several plays every matching
            // effect and haptic pulse.
            if (_rocketExplosion)
            {
                ParticlesManager.Instance.ExplosionCubes(_transform.position, _particlesNum);
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            }

            if (_bombExplosion)
            {
                ParticlesManager.Instance.BombExplosion(_transform.position, _particlesNum);
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            }

            if (_tntExplosion)
            {
                ParticlesManager.Instance.TntExplosion(_transform.position, _particlesNum);
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
            }
        }

        void Update()
        {
            if (!_isParticlesPlayed)
            {
                _curLifeTime += Time.deltaTime;
            }

            // _curLifeTime stops growing once the smoke step has run, so this block runs once;
            // with _smoke off the flag is still set and nothing more happens.
            if (!_isParticlesPlayed && _curLifeTime >= 0.2f)
            {
                _isParticlesPlayed = true;
                if (_smoke)
                {
                    ParticlesManager.Instance.BombSmoke(_transform.position, 20);
                }
            }
        }

        void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if ((bool)myTrigger.gameObject)
            {
                // A hit on these layers returns early, so such an object is never treated as Tnt;
                // with _damage at zero or below, these objects fall through to the tag check.
                if ((myTrigger.gameObject.layer == (int)Layer.Units || myTrigger.gameObject.layer == (int)Layer.Player || myTrigger.gameObject.layer == (int)Layer.Boss) && _damage>0)
                {
                    var unit = myTrigger.GetComponent<Unit>();
                    if (unit != null)
                    {
                        // With no Source assigned, damage is credited to the explosion itself, and
                        // any non-rocket explosion reports Grenade as the weapon type.
                        if (Source == null)
                            Source = gameObject;
                        unit.ReceiveDamage(Source, _rocketExplosion ? WeaponType.Rocket : WeaponType.Grenade, _damage);
                    }

                    return;
                }


                if (myTrigger.gameObject.CompareTag("Tnt"))
                {
                    // A non-TNT blast calls Trig on the hit object and a TNT blast calls Detonate;
                    // SendMessage invokes methods of that name on the object's components.
                    if (!_tntExplosion)
                    {
                        myTrigger.gameObject.SendMessage("Trig");
                    }
                    else
                    {
                        myTrigger.gameObject.SendMessage("Detonate");
                    }

                }
            }
        }
    }
}
