/*
 * Throws axe projectiles, cycling through the current level's prefabs and capping how many can be
 * out at once. Use spawns the next prefab at the owner's position plus an offset. Each projectile
 * gets a callback that lowers the live count when it reports back. Once every projectile has
 * returned, the prefab rotation restarts from the first one.
 */
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Player.Weapons.Axes;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons.Axes
{
    public sealed class Axe : Weapon
    {
        /// <summary>
        /// Settings for one weapon level, read as _levelParameters[Level - 1], so level 1 uses the
        /// first element.
        /// </summary>
        [System.Serializable]
        sealed class LevelParameters
        {
            [SerializeField]
            private AxeProjectile[] _axeProjectilePrefab;
            [SerializeField]
            private int _maxProjectiles;

            public AxeProjectile[] AxeProjectilePrefab
            {
                get { return _axeProjectilePrefab; }
            }

            public int MaxProjectiles
            {
                get { return _maxProjectiles; }
            }
        }

        [SerializeField]
        private Vector3 _axeOffset;

        [SerializeField]
        private LevelParameters[] _levelParameters;

        private bool _isOnCooldown;
        private int _curProjectiles;
        private int _curProjectileNum;
        private int _maxProjectiles;

        /// <summary>
        /// The number of levels equals the number of configured parameter entries.
        /// </summary>
        public override int MaxLevel { get { return _levelParameters.Length; } }

        public override WeaponType Type
        {
            get { return WeaponType.Axe; }
        }

        public override void Use()
        {
            // Level is 1-based and must lie between 1 and MaxLevel, or the index goes out of
            // range. Nothing is thrown while the owner blocks shooting or the cap is reached.
            if (Owner.StopShooting || _curProjectiles >= _levelParameters[(int)Level-1].MaxProjectiles)
            {
                return;
            }

            var prefab = _levelParameters[(int) Level-1].AxeProjectilePrefab[_curProjectileNum];

            AxeProjectile axeProjectile = Instantiate(prefab, Owner.CachedTransform.position + _axeOffset, prefab.transform.rotation);

            if (axeProjectile != null)
            {
                // The decrement is clamped at zero. When the count reaches zero, the next throw
                // starts again from the first prefab.
                axeProjectile.Initialize(Owner, (sender) =>
                {
                    if (_curProjectiles > 0)
                    {
                        _curProjectiles--;
                    }
                    if (_curProjectiles == 0)
                    {
                        _curProjectileNum = 0;
                    }
                });
            }

            _curProjectiles++;
            // Wraps the prefab index. For example, with three prefabs successive throws use 0, 1,
            // 2, 0, unless all projectiles return first and reset the index.
            if (_curProjectileNum < _levelParameters[(int)Level - 1].AxeProjectilePrefab.Length - 1)
            {
                _curProjectileNum++;
            }
            else
            {
                _curProjectileNum = 0;
            }
        }
    }
}
