/*
 * Hammer weapon driven by the owner's PerformedAttack event. Each attack shakes the camera, plays
 * the animation and the sound; when a monster was struck, it also deals level-based damage and
 * spawns a HammerWave. The wave calls Attack on its own hits, which damages without spawning
 * another wave. Initialize must run before OnDestroy, which unsubscribes from Owner.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class Hammer : Weapon
    {
        [SerializeField]
        private LevelParameters[] _levelParameters;
        [SerializeField]
        private AudioSource _audioSource;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private GameObject _hammerHead;
        [SerializeField]
        private HammerWave _hammerWavePref;

        public override int MaxLevel
        {
            get { return _levelParameters.Length; }
        }

        public override WeaponType Type
        {
            get { return WeaponType.Hammer; }
        }

        public override void Initialize(CharacterController owner)
        {
            base.Initialize(owner);
            owner.PerformedAttack += OwnerOnPerformedAttack;
        }

        protected override void Start()
        {
            base.Start();
            Level.Changing += LevelOnChanging;
            _audioSource = GetComponent<AudioSource>();
        }

        public override void Use()
        {
            CameraScript.Shake();
            _animator.Play("Attack");
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }

        private void LevelOnChanging(int currentLevel, int nextLevel)
        {
            // Unlike the flail, the head grows 8% on every level change, whether or not the hammer
            // is active.
            _hammerHead.transform.localScale *= 1.08f;
        }

        private void OwnerOnPerformedAttack(CharacterController characterController, Monster monster)
        {
            if (!IsActive.Get())
            {
                return;
            }

            // Use runs even when the attack found no monster, so the swing shows on every attack.
            Use();

            if (monster != null)
            {
                monster.ReceiveDamage(Owner.gameObject, Type, _levelParameters[(int)Level - 1].Damage);
                const float spawnZOffset = -1f;
                var wave =
                    Instantiate(_hammerWavePref, transform.position + new Vector3(0, 0, spawnZOffset), Quaternion.identity);

                // The wave grows 5% per level above 1: at level 3 its scale is multiplied by 1.10.
                wave.transform.localScale *= 1 + ((int)Level - 1) * 0.05f;
                // Set right after Instantiate so the wave can route its hits back through Attack.
                wave.Hammer = this;
            }
        }

        public void Attack(Monster monster)
        {
            if (!IsActive.Get())
            {
                return;
            }

            Use();

            if (monster != null)
            {
                // Damage index is Level - 1, so level 1 reads the first entry.
                monster.ReceiveDamage(Owner.gameObject, Type, _levelParameters[(int)Level - 1].Damage);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Level.Changing -= LevelOnChanging;
            Owner.PerformedAttack -= OwnerOnPerformedAttack;
        }

        [System.Serializable]
        private sealed class LevelParameters
        {
            [SerializeField]
            private int _damage;

            public int Damage
            {
                get { return _damage; }
            }
        }
    }
}
