/*
 * Plays the lance attack animation whenever its owner dashes, and deals damage for the current
 * level when LanceHead or LanceSlash pass a monster to Attack. Initialize sets Owner, which the
 * dash handler and Attack both read. Levels are 1-based: level n reads _levelParameters[n - 1], so
 * MaxLevel equals the array length. Each level change enlarges the lance head, and OnDestroy
 * removes both subscriptions.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class Lance : Weapon
    {
        [SerializeField] private LevelParameters[] _levelParameters;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private Animator _animator;
        [SerializeField] private GameObject _lanceHead;
        [SerializeField] private LanceSlash _slash;
        [SerializeField] private Vector3 _slashOffset;
        public override int MaxLevel => _levelParameters.Length;
        public override WeaponType Type => WeaponType.Lance;

        public override void Initialize(CharacterController owner)
        {
            base.Initialize(owner);
            // Dashed carries the controller that dashed, so the handler below checks that it is
            // this weapon's owner.
            CharacterController.Dashed += CharacterControllerOnDashed;
        }

        private void CharacterControllerOnDashed(CharacterController characterController)
        {
            if (characterController == Owner && Owner != null)
            {
                Use();
            }
        }

        protected override void Start()
        {
            base.Start();
            Level.Changing += LevelOnChanging;
            // Replaces whatever AudioSource was assigned in the inspector with the one on this
            // object.
            _audioSource = GetComponent<AudioSource>();
        }

        public override void Use()
        {
            // An inactive lance does not animate, and Attack likewise deals no damage while
            // inactive.
            if (false == IsActive)
            {
                return;
            }
            _animator.Play("Attack");
        }

        private void LevelOnChanging(int currentLevel, int nextLevel)
        {
            // Growth compounds: two level changes give 1.09 × 1.09 ≈ 1.19 times the original
            // scale.
            _lanceHead.transform.localScale *= 1.09f;
        }

        public void Attack(Monster monster)
        {
            if (false == IsActive)
            {
                return;
            }
            // The shake and sound happen even when monster is null; only the damage needs a
            // monster.
            CameraScript.Shake();

            if (false == GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }

            if (monster != null)
            {
                // With three entries, level 3 reads index 2.
                monster.ReceiveDamage(Owner.gameObject, Type, _levelParameters[Level - 1].Damage);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Level.Changing -= LevelOnChanging;
            CharacterController.Dashed -= CharacterControllerOnDashed;
        }

        [Serializable]
        private sealed class LevelParameters 
        {
            [SerializeField] private int _damage;

            public int Damage => _damage;
        }
    }
}
