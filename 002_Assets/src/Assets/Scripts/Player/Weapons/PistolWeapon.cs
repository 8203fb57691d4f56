/*
 * Fires one volley of bullets per Use, and the current weapon level chooses which bullets. Each
 * bullet prefab in the level's list spawns at the owner's position plus a matching offset. It is
 * pushed with a matching force and marked with the owner as its source. The sound plays once per
 * volley unless sounds are off.
 */
using System;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public class PistolWeapon : Weapon
    {
        [SerializeField]
        private PistolBullet _projectilePrefab;
        [SerializeField]
        private LevelParameters[] _levelParameters;
        [SerializeField]
        private Vector3 _projectileOffset;
        /// <summary>
        /// Indexed in step with each level's Projectiles, as _projectilesOffsets is, so both need
        /// at least as many entries as the longest Projectiles array.
        /// </summary>
        [SerializeField]
        private Vector2[] _forces;
        [SerializeField]
        private Vector3[] _projectilesOffsets;
        [SerializeField]
        private AudioSource _audioSource;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private ParticleSystem _particles;


        public override int MaxLevel { get { return _levelParameters.Length; } }

        public override WeaponType Type
        {
            get { return WeaponType.Pistol; }
        }


        public override void Use()
        {
            if (Owner.StopShooting)
                return;
            for (int a = 0; a <= _levelParameters[Level - 1].Projectiles.Length - 1; a++)
            {
                var p = Instantiate(_levelParameters[Level - 1].Projectiles[a], Owner.CachedTransform.position + _projectilesOffsets[a], Quaternion.identity);
                p.Shot(_forces[a]);
                p.Source = Owner.gameObject;
                // The animation restart and the 30-particle burst run once per bullet, so a level
                // with three bullets emits 90 particles.
                _animator.Play("Use");
                if (!_particles.gameObject.activeSelf)
                {
                    _particles.gameObject.SetActive(true);
                }
                _particles.Emit(30);
            }

            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }

        public override void Drop(Vector3 dropPosition)
        {
            base.Drop(dropPosition);
        }

        [Serializable]
        private sealed class LevelParameters
        {
            [SerializeField]
            private PistolBullet[] _projectiles;

            public PistolBullet[] Projectiles
            {
                get { return _projectiles; }
            }
        }
    }
}
