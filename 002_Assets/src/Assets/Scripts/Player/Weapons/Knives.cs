/*
 * Throws all knives set for the current level at once. Each comes from its own prefab at the
 * owner's position plus its own offset. Dropping this weapon repeats the base drop three times.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class Knives : Weapon
    {
        /// <summary>
        /// Indexed by Level - 1, so Level must lie between 1 and the array length.
        /// </summary>
        [SerializeField]
        private LevelParameters[] _levelParameters;
        [SerializeField]
        private AudioSource _audioSource;

        public override int MaxLevel
        {
            get { return _levelParameters.Length; }
        }

        public override WeaponType Type
        {
            get { return WeaponType.Knives; }
        }

        public override void Use()
        {
            if (Owner.StopShooting)
            {
                return;
            }

            // A level with an empty KnivesData throws nothing but still plays the sound.
            foreach (var data in _levelParameters[(int)Level - 1].KnivesData)
            {
                // Each knife keeps its prefab's rotation instead of a fixed one.
                ThrowingKnifeShellScript knife = Instantiate(data.Prefab,
                    Owner.CachedTransform.position + data.Offset, data.Prefab.transform.rotation);

                if (knife != null)
                {
                    // The knife records the owner's game object as its source.
                    knife.Source = Owner.gameObject;
                }
            }

            if (!Services.GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }

        public override void Drop(Vector3 dropPosition)
        {
            // base.Drop runs three times at the same position.
            for (int i = 0; i < 3; i++)
            {
                base.Drop(dropPosition);
            }
        }

        [System.Serializable]
        private sealed class LevelParameters
        {
            [System.Serializable]
            public sealed class KnifeData
            {
                [SerializeField]
                private Vector3 _offset;
                [SerializeField]
                private ThrowingKnifeShellScript _prefab;

                public Vector3 Offset
                {
                    get { return _offset; }
                }

                public ThrowingKnifeShellScript Prefab
                {
                    get { return _prefab; }
                }
            }

            [SerializeField]
            private KnifeData[] _knivesData;

            public KnifeData[] KnivesData
            {
                get { return _knivesData; }
            }
        }
    }
}
