/*
 * Fires a three-stake burst: Use shoots at once and schedules two more shots at 0.15 and 0.3
 * seconds, each through its own coroutine handle. Every shot spawns a stake at the owner's
 * position plus an offset, sets its damage from the current level's entry, pushes it and credits
 * the owner. A dash by the owner cancels any shots still pending. The dash handler is subscribed
 * in Initialize and removed in OnDestroy.
 */
using System;
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public class StakeGunWeapon : Weapon
    {
        [SerializeField] private StakeProjectile _projectilePrefab;
        [SerializeField] private Vector2 _projectileForce;
        [SerializeField] private LevelParameters[] _levelParameters;
        [SerializeField] private Vector3 _projectileOffset;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private Animator _animator;
        [SerializeField] private ParticleSystem _particles;

       /// <summary>
       /// Each handle is passed by ref, so a pending repeat shot can be found and stopped later.
       /// </summary>
       private IEnumerator _repeatShotPointer1;
        private IEnumerator _repeatShotPointer2;


        /// <summary>
        /// Shot reads entry Level - 1, so levels run from 1 to the number of entries; level 1 uses
        /// entry 0.
        /// </summary>
        public override int MaxLevel => _levelParameters.Length;

        public override WeaponType Type => WeaponType.StakeGun;

        public override void Initialize(CharacterController owner)
        {
            base.Initialize(owner);
            CharacterController.Dashed += OwnerOnDashed;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CharacterController.Dashed -= OwnerOnDashed;
        }

        private void OwnerOnDashed(CharacterController characterController)
        {
            // Dashed is raised through the type for any character, so only the owner's own dash
            // cancels the burst.
            if (Owner != null && characterController == Owner)
            {
                CoroutinesHolder.Stop(ref _repeatShotPointer1);
                CoroutinesHolder.Stop(ref _repeatShotPointer2);
            }
        }

        public override void Use()
        {
            if (Owner.StopShooting)
            {
                return;
            }

            // Stopping first means a new Use during a burst drops the old pending shots. For
            // example, a second Use at 0.1 s removes the old 0.15 s and 0.3 s shots and starts a
            // fresh burst.
            CoroutinesHolder.Stop(ref _repeatShotPointer1);
            CoroutinesHolder.Stop(ref _repeatShotPointer2);

            Shot();
            CoroutinesHolder.AfterSeconds(ref _repeatShotPointer1, 0.15f, Shot);
            CoroutinesHolder.AfterSeconds(ref _repeatShotPointer2, 0.3f, Shot);
        }

        private void Shot()
        {
            var projectile = Instantiate(_projectilePrefab
                , Owner.CachedTransform.position + _projectileOffset, Quaternion.identity);
            projectile.ChangeDamage(_levelParameters[Level - 1].Damage);
            projectile.Shot(_projectileForce);
            projectile.Source = Owner.gameObject;
            _animator.Play("Use");

            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }

        }

        [Serializable]
        private sealed class LevelParameters 
        {
            [SerializeField] private float _damage;

            public float Damage => _damage;
        }
    }
}
