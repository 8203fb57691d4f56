/*
 * Attaches bomb spawning to the owner's events. Once Initialize subscribes, each attack the owner
 * performs throws a bomb while the weapon is active. TryToDrop releases a droppable bomb at most
 * once between jumps. Both kinds come from SpawnBomb, which places the prefab at the owner's
 * position plus _offset and hands it the owner and the current level's explosion timings.
 */
using Assets.Scripts.Extentions;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons.Bombs
{
    public sealed class Bomb : Weapon
    {
        [SerializeField]
        private ThrowableBomb _throwableBombPrefab;
        [SerializeField]
        private DroppableBomb _droppableBombPrefab;
        [SerializeField]
        private Vector3 _offset;
        [SerializeField]
        private LevelParameters[] _levelParameters;

        /// <summary>
        /// Each drop sets this flag and only a jump clears it, so one drop is allowed per jump.
        /// </summary>
        private bool _isDroppableBombOnCooldown;

        public override int MaxLevel
        {
            get { return _levelParameters.Length; }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the handlers added in Initialize, so the owner's events no longer call a
            // destroyed weapon.
            Owner.Jumped -= OwnerOnJumped;
            Owner.PerformedAttack -= OwnerOnPerformedAttack;
        }

        public override WeaponType Type
        {
            get { return WeaponType.Bomb; }
        }

        public override void Initialize(CharacterController owner)
        {
            base.Initialize(owner);
            owner.Jumped += OwnerOnJumped;
            owner.PerformedAttack += OwnerOnPerformedAttack;
        }

        private void OwnerOnJumped(CharacterController characterController)
        {
            _isDroppableBombOnCooldown = false;
        }

        private BombProjectile SpawnBomb(BombProjectile prefab, Vector3 zOffset)
        {
            BombProjectile bullet =
                Instantiate(prefab, Owner.CachedTransform.position + _offset + zOffset, Quaternion.identity);

            if (bullet != null)
            {
                // Level becomes a zero-based index, so Level 3, for example, reads
                // _levelParameters[2].
                bullet.SetupExplosion(Owner, _levelParameters[(int)Level - 1].ExplosionTimeOffsets);
            }

            return bullet;
        }

        public override void Use()
        {
            // Thrown bombs are shifted by -0.1 on z, while dropped bombs use no z shift.
            SpawnBomb(_throwableBombPrefab, new Vector3(0, 0, -0.1f));
        }

        private void OwnerOnPerformedAttack(CharacterController characterController, Monster monster)
        {
            // Attacks made while the weapon is inactive spawn nothing.
            if (!IsActive.Get())
            {
                return;
            }
            Use();
        }
        
        public void TryToDrop()
        {
            if (_isDroppableBombOnCooldown)
            {
                return;
            }

            // The flag is set before spawning, so any further call before the next jump returns
            // early.
            _isDroppableBombOnCooldown = true;
            SpawnBomb(_droppableBombPrefab, Vector3.zero);
        }
        
        [System.Serializable]
        private sealed class LevelParameters
        {
            [SerializeField]
            private float[] _explosionTimeOffsets;

            public float[] ExplosionTimeOffsets
            {
                get { return _explosionTimeOffsets; }
            }
        }
    }
}
