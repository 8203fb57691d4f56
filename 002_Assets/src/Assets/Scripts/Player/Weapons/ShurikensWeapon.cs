/*
 * Throws a volley of shurikens from the owner's position, one per prefab listed for the current
 * level, unless the owner has stopped shooting. Projectile i uses _projectilesOffsets[i] and
 * _forces[i], so both arrays must be at least as long as the longest level's projectile list. One
 * sound plays per volley.
 */
using System;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class ShurikensWeapon : Weapon
    {
        [SerializeField] private Shuriken _projectilePrefab;
        [SerializeField] private LevelParameters[] _levelParameters;
        [SerializeField] private Vector3 _projectileOffset;
        [SerializeField] private Vector2[] _forces;
        [SerializeField] private Vector3[] _projectilesOffsets;
        [SerializeField] private AudioSource _audioSource;

        public override int MaxLevel => _levelParameters.Length;

        public override WeaponType Type => WeaponType.Shurikens;

        public override void Use()
        {
            if (Owner.StopShooting)
            {
                return;
            }

            // The loop runs Projectiles.Length times; an empty list fires nothing but still plays
            // the sound.
            for (var i = 0; i <= _levelParameters[Level - 1].Projectiles.Length - 1; i++)
            {
            var projectile = Instantiate(_levelParameters[Level - 1].Projectiles[i],
                    Owner.CachedTransform.position + _projectilesOffsets[i], Quaternion.identity);
            projectile.Shot(_forces[i]);
            // Each shuriken records the owner's object as its Source.
            projectile.Source = Owner.gameObject;
            }

            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }

        public override void Drop(Vector3 dropPosition) 
        {
            // Calls the base drop three times at the same position.
            for (var i = 0; i < 3; i++)
            {
                base.Drop(dropPosition);
            }
        }

        [Serializable]
        private sealed class LevelParameters 
        {
            [SerializeField] private Shuriken[] _projectiles;

            public Shuriken[] Projectiles => _projectiles;
        }
    }
}
