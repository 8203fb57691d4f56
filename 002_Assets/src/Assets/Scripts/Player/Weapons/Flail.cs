/*
 * Flail weapon whose damage per level comes from _levelParameters, so MaxLevel equals their count.
 * A dash by the owner plays the swing animation, and the head's triggers call Attack, which shakes
 * the camera, plays the sound and damages the monster. The head grows 9% on each level change
 * while the flail is active.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class Flail : Weapon
    {
        [SerializeField]
        private LevelParameters[] _levelParameters;
        [SerializeField]
        private AudioSource _audioSource;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private GameObject _flailHead;

        public override int MaxLevel
        {
            get { return _levelParameters.Length; }
        }

        public override WeaponType Type
        {
            get { return WeaponType.Flail; }
        }

        public override void Initialize(CharacterController owner)
        {
            base.Initialize(owner);
            CharacterController.Dashed += CharacterControllerOnDashed;
        }

        void CharacterControllerOnDashed(CharacterController characterController)
        {
            // Dashed can report other controllers, so only the owner's dash animates this flail.
            if (characterController == Owner && Owner != null)
            {
                _animator.Play("Attack");
            }
        }

        protected override void Start()
        {
            base.Start();
            Level.Changing += LevelOnChanging;
            // Replaces the serialized audio source with the one on this object.
            _audioSource = GetComponent<AudioSource>();
        }

        public override void Use()
        {
            CameraScript.Shake();
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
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
                // Level is 1-based here: level 1 reads entry 0, and the top level reads the last
                // entry.
                monster.ReceiveDamage(Owner.gameObject, Type, _levelParameters[(int)Level - 1].Damage);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CharacterController.Dashed -= CharacterControllerOnDashed;
            Level.Changing -= LevelOnChanging;
        }

        private void LevelOnChanging(int currentLevel, int nextLevel)
        {
            if (IsActive.Get())
            {
                // Scaling compounds: three level changes give 1.09^3, about 1.30 times the base
                // size.
                _flailHead.transform.localScale *= 1.09f;
            }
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
