/*
 * Fires cannonballs from the owner's position and limits how many can be out at once for the
 * current weapon level. Use checks the owner's StopShooting flag and the live count against that
 * level's MaxProjectiles. It then spawns a cannonball and plays the animation, the particles and,
 * unless sounds are off, the audio. RestoreProjectile lowers the count so a later Use can fire
 * again.
 */
using System;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons.Bombs
{
    public class CannonWeapon : Weapon
    {
        [SerializeField]
        private Cannonball _projectilePrefab;
        [SerializeField]
        private Vector3 _offset;
        [SerializeField]
        private LevelParameters[] _levelParameters;
        [SerializeField]
        private Vector3[] _projectilesOffsets;
        /// <summary>
        /// Count of cannonballs fired and not yet restored; Use raises it, and RestoreProjectile
        /// lowers it but never below zero.
        /// </summary>
        [SerializeField]
        private int _curProjectiles;
        private int _maxProjectiles;
        [SerializeField]
        private AudioSource _audioSource;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private ParticleSystem _particles;
        public override int MaxLevel { get { return _levelParameters.Length; } }

        public override WeaponType Type
        {
            get { return WeaponType.Cannon; }
        }


        public override void Use()
        {
            // Level serves as a 1-based index, so it must lie between 1 and MaxLevel. With
            // MaxProjectiles 2, two calls raise the count to 2, and a third returns early until
            // RestoreProjectile brings it back to 1.
            if (Owner.StopShooting || _curProjectiles >= _levelParameters[Level - 1].MaxProjectiles)
                return;
            Spawn(_projectilePrefab, new Vector3(0, 0, -0.1f));
            _animator.Play("Use");
            // The particle object is activated before emitting because a particle system on an
            // inactive GameObject shows nothing.
            if (!_particles.gameObject.activeSelf)
            {
                _particles.gameObject.SetActive(true);
            }
            _particles.Emit(20);
            _curProjectiles++;
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }

        private Cannonball Spawn(Cannonball prefab, Vector3 zOffset)
        {
            // The spawn point is the owner's position plus the serialized offset plus the small z
            // shift that Use passes in.
            var projectile = Instantiate<Cannonball>(prefab, Owner.CachedTransform.position + _offset + zOffset, Quaternion.identity);
            if (projectile != null)
            {
                projectile.SetupExplosion(Owner, _levelParameters[Level - 1].ExplosionTimeOffsets, this);
            }
            return projectile;
        }

        public override void Drop(Vector3 dropPosition)
        {
            base.Drop(dropPosition);
        }

        public void RestoreProjectile()
        {
            if (_curProjectiles > 0)
                _curProjectiles--;
        }

        [Serializable]
        private sealed class LevelParameters
        {
            [SerializeField]
            private float[] _explosionTimeOffsets;
            [SerializeField]
            private int _maxProjectiles;

            public float[] ExplosionTimeOffsets
            {
                get { return _explosionTimeOffsets; }
            }
            public int MaxProjectiles
            {
                get { return _maxProjectiles; }
            }
        }
    }
}
