/*
 * Fires the set of projectiles listed for the current level and pushes each with its own force.
 * The weapon type comes from the inspector, so this one component can stand for different weapon
 * types.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class Gun : Weapon
    {
        [SerializeField]
        private WeaponType _weaponType;
        [SerializeField]
        private LevelParameters[] _levelParameters;
        [SerializeField]
        private Vector3 _projectileOffset;
        /// <summary>
        /// _forces and _projectilesOffsets are read at the same index as the level's Projectiles.
        /// Each needs at least as many entries as the longest Projectiles array.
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

        public override int MaxLevel
        {
            get { return _levelParameters.Length; }
        }

        public override WeaponType Type
        {
            get { return _weaponType; }
        }

        public override void Use()
        {
            if (Owner.StopShooting)
            {
                return;
            }

            // Example: a level with three projectiles spawns them at _projectilesOffsets[0..2] and
            // shoots them with _forces[0..2].
            for (int i = 0; i <= _levelParameters[(int)Level - 1].Projectiles.Length - 1; i++)
            {
                var bullet = Instantiate(_levelParameters[(int)Level - 1].Projectiles[i],
                        Owner.CachedTransform.position + _projectilesOffsets[i], Quaternion.identity);

                bullet.Shot(_forces[i]);
                // Each projectile records the owner's game object as its Source.
                bullet.Source = Owner.gameObject;
                // The animation and particle burst run once per projectile, while the sound below
                // plays once per Use.
                _animator.Play("Use");
                if (!_particles.gameObject.activeSelf)
                {
                    _particles.gameObject.SetActive(true);
                }
                _particles.Emit(30);
            }

            if(!Services.GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }

        [System.Serializable]
        private sealed class LevelParameters
        {
            [SerializeField]
            private ThrowableProjectile[] _projectiles;

            public ThrowableProjectile[] Projectiles
            {
                get { return _projectiles; }
            }
        }
    }
}
