/*
 * A meteor explosion. In Start it schedules its own destruction after _lifetime and plays its clip
 * once unless sounds are off. It also requests bomb particles at its position. Every trigger
 * contact on the monster layers is forwarded to the ArmageddonSphereSpell set by Initialize.
 */
using Assets.Scripts.Services;
using UnityEngine;

public class MeteorExplosion : MonoBehaviour
{
        private const int MonsterColliderLayer = 21;
        private const int MonsterLayer = 9;

        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private float _lifetime;
        private float _curLifeTime;
        private bool _isParticlesPlayed;
        private Transform _transform;
        
        /// <summary>
        /// The number of particles requested from ParticlesManager.BombExplosion.
        /// </summary>
        [SerializeField] private int _particlesNum;

        private ArmageddonSphereSpell _spell;
        
        
    private void Start()
    {
        _transform = GetComponent<Transform>();
        
        Destroy(gameObject, _lifetime);
        
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_audioSource.clip);
        }

        ParticlesManager.Instance.BombExplosion(_transform.position, _particlesNum);
    }

    /// <summary>
    /// Must run before any trigger contact, because OnTriggerEnter2D calls _spell without checking
    /// it.
    /// </summary>
    public void Initialize(ArmageddonSphereSpell spell)
    {
        _spell = spell;
    }

    private void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (myTrigger.gameObject)
        {
            if (myTrigger.gameObject.layer == MonsterColliderLayer || myTrigger.gameObject.layer == MonsterLayer)
            {
                // The Monster component is forwarded as fetched; no dead check is made here,
                // unlike FollowerProjectile.
                _spell.Attack(myTrigger.GetComponent<Monster>());
            }
        }
    }
}
