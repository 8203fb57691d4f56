/*
 * Fires rockets while the count in flight stays under the current level's limit, and deals the
 * level's damage when a monster is passed to Attack. Use increments _curProjectiles and
 * RestoreProjectile decrements it, so the limit holds only while those calls pair up. Each rocket
 * receives this weapon and the level's explosion time offsets.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class Rockets : Weapon
    {
        [SerializeField] private Vector3 _projectileOffset;
        [SerializeField] private LevelParameters[] _levelParameters;
        /// <summary>
        /// Rockets fired but not yet restored; because the field is serialized, its starting value
        /// comes from the inspector.
        /// </summary>
        [SerializeField] private int _curProjectiles;

        public override int MaxLevel => _levelParameters.Length;

        public override WeaponType Type => WeaponType.Rockets;

        public void Attack(Monster monster)
        {
            if (false == IsActive)
            {
                return;
            }

            if (monster != null)
            {
                monster.ReceiveDamage(Owner.gameObject, Type, _levelParameters[Level - 1].Damage);
            }
        }

        public override void Use()
        {
            // With MaxProjectiles 2, a third Use returns early until a RestoreProjectile lowers
            // the count to 1.
            if (Owner.StopShooting || _curProjectiles >= _levelParameters[Level - 1].MaxProjectiles)
            {
                return;
            }

            var projectilePrefab = _levelParameters[Level - 1].ProjectilePrefab;
            // The rocket spawns offset from the owner and keeps the prefab's own rotation.
            var projectile = Instantiate(projectilePrefab, 
                Owner.CachedTransform.position + _projectileOffset, projectilePrefab.transform.rotation);
            projectile.ExplosionTimeOffsets = _levelParameters[Level - 1].ExplosionTimeOffsets;
            projectile.Weapon = this;
            _curProjectiles++;
        }

        public void RestoreProjectile()
        {
            // Clamped at zero, so extra restores cannot push the count negative.
            if (_curProjectiles > 0)
            {
                _curProjectiles--;
            }
        }

        [Serializable]
        private sealed class LevelParameters 
        {
            [SerializeField] private RocketProjectile _projectilePrefab;
            [SerializeField] private int _damage;
            [SerializeField] private float[] _explosionTimeOffsets;
            [SerializeField] private int _maxProjectiles;
            public RocketProjectile ProjectilePrefab => _projectilePrefab;

            public int Damage => _damage;

            public float[] ExplosionTimeOffsets => _explosionTimeOffsets;

            public int MaxProjectiles => _maxProjectiles;
        }
    }
}
