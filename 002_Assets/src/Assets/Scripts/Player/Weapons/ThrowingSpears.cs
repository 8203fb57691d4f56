/*
 * A spear-throwing weapon whose strength and projectiles depend on its level. Use throws the
 * level's main projectile from the owner's position plus _projectileOffset; when the owner raises
 * OnBumpEnds, CloseAttack spawns the alternate projectile at the owner's position with no offset.
 * Each projectile is handed this weapon, so every hit comes back through Attack, which applies the
 * current level's damage. Initialize must run before OnDestroy, because OnDestroy unsubscribes
 * through Owner.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class ThrowingSpears : Weapon
    {
        /// <summary>
        /// One entry per level; entry i holds the settings for level i + 1.
        /// </summary>
        [Serializable]
        private sealed class LevelParameters
        {
            [SerializeField]
            private ThrowingSpearProjectile _projectilePrefab;
            [SerializeField]
            private ThrowingSpearProjectile _altProjectilePrefab;
            [SerializeField]
            private int _damage;

            public ThrowingSpearProjectile ProjectilePrefab
            {
                get
                {
                    return _projectilePrefab;
                }
            }
            public ThrowingSpearProjectile AltProjectilePrefab
            {
                get
                {
                    return _altProjectilePrefab;
                }
            }

            public int Damage
            {
                get
                {
                    return _damage;
                }
            }
        }

        [SerializeField]
        private Vector3 _projectileOffset;
        [SerializeField]
        private LevelParameters[] _levelParameters;
        [SerializeField]
        private AudioSource _audioSource;

        public override int MaxLevel
        {
            get
            {
                // Levels run from 1 up to the number of configured entries.
                return _levelParameters.Length;
            }
        }

        public override WeaponType Type
        {
            get
            {
                return WeaponType.ThrowingSpears;
            }
        }

        public override void Initialize(CharacterController owner)
        {
            base.Initialize(owner);
            // Subscribing here ties close attacks to the owner's bump events; OnDestroy removes
            // the handler.
            owner.OnBumpEnds += OwnerOnBumpEnds;
        }

        private void OwnerOnBumpEnds()
        {
            if (!IsActive)
            {
                return;
            }
            CloseAttack();
        }

        protected override void Start()
        {
            base.Start();
            // Replaces any serialized AudioSource with the one on this object.
            _audioSource = GetComponent<AudioSource>();
        }


        private void CloseAttack()
        {
            // Both checks apply to Use as well, so firing is off whenever the owner has shooting
            // stopped or the weapon isn't active.
            if (Owner.StopShooting || !IsActive)
            {
                return;
            }
            // Level is 1-based, so level 2 reads _levelParameters[1].
            var projectilePrefab = _levelParameters[Level - 1].AltProjectilePrefab;
            var projectile = Instantiate(projectilePrefab, Owner.CachedTransform.position, projectilePrefab.transform.rotation);



            projectile.SpearsWeapon = this;
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }
        public void Attack(Monster monster)
        {
            // Because of this check, a spear that lands after the weapon was switched off deals no
            // damage.
            if (!IsActive)
            {
                return;
            }

            if (monster != null)
            {
                // Damage is credited to the owner's GameObject with this weapon's type, at the
                // level in effect when the spear hits.
                monster.ReceiveDamage(Owner.gameObject, Type, _levelParameters[Level - 1].Damage);
            }

           
        }
        public override void Use()
        {
            if (Owner.StopShooting || !IsActive)
            {
                return;
            }

            var projectilePrefab = _levelParameters[Level - 1].ProjectilePrefab;
            // The offset shifts the throw away from the owner's centre; CloseAttack uses no
            // offset.
            var projectile = Instantiate(projectilePrefab, Owner.CachedTransform.position + _projectileOffset, projectilePrefab.transform.rotation);

         

            projectile.SpearsWeapon = this;
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Owner.OnBumpEnds -= OwnerOnBumpEnds;
        }
    }
}
