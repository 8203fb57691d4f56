/*
 * Swings a scythe on each owner attack. Use shakes the camera, plays the animation, spawns a
 * ScytheSlash sized for the current level and plays a sound unless sounds are off. Hits from the
 * slash or from ScytheTrigger come back through Attack, which applies the level's damage.
 * Initialize sets Owner and subscribes to its PerformedAttack, and OnDestroy removes that
 * subscription. Level n reads _levelParameters[n - 1].
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public class ScytheWeapon : Weapon
    {
        [SerializeField] private LevelParameters[] _levelParameters;

        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private Animator _animator;
        [SerializeField] private GameObject _scaledObj;
        [SerializeField] private ScytheSlash _slash;
        [SerializeField] private Vector3 _slashOffset;
        public override int MaxLevel => _levelParameters.Length;

        public override WeaponType Type => WeaponType.Scythe;

        public override void Initialize(CharacterController owner)
        {
            base.Initialize(owner);
            owner.PerformedAttack += OwnerOnPerformedAttack;
        }

        protected override void Start()
        {
            base.Start();
            Level.Changing += LevelOnChanging;
            // Replaces the inspector-assigned AudioSource with the one on this object.
            _audioSource = GetComponent<AudioSource>();
        }

        public override void Use()
        {
            CameraScript.Shake();
            _animator.Play("Attack");
            // The slash spawns offset from this weapon with no rotation, then receives the level
            // so it can scale itself.
            var slash=Instantiate(_slash, transform.position + _slashOffset, Quaternion.identity);
            slash.Initialize(this, Level);
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }

        private void LevelOnChanging(int currentLevel, int nextLevel)
        {
            // Compounds per level change: two changes give 1.08 × 1.08 ≈ 1.17 times the original.
            _scaledObj.transform.localScale *= 1.08f;
        }

        private void OwnerOnPerformedAttack(CharacterController characterController, Monster monster)
        {
            // Use has no active check of its own, so this guard keeps an inactive scythe from
            // swinging on owner attacks.
            if (false == IsActive)
            {
                return;
            }
            Use();
        }

        public void Attack(Monster monster)
        {
            if (false == IsActive)
            {
                return;
            }
            // Only damage depends on a non-null monster.
            if (monster != null)
            {
                monster.ReceiveDamage(Owner.gameObject, Type, _levelParameters[Level - 1].Damage);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Level.Changing -= LevelOnChanging;
            Owner.PerformedAttack -= OwnerOnPerformedAttack;
        }

        [Serializable]
        private sealed class LevelParameters 
        {
            [SerializeField] private int _damage;

            public int Damage => _damage;
        }
    }
}
