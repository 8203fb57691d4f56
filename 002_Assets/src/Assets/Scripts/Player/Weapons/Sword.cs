/*
 * Swings a sword on each owner attack and hits the attacked monster directly. From level 2 up it
 * also turns on a circle trigger for a short swipe that damages other monsters it touches.
 * Initialize sets Owner and subscribes to PerformedAttack, and OnDestroy removes that
 * subscription. The directly hit monster is kept in _attackTarget so the swipe does not damage it
 * a second time. A shared coroutine holder turns the collider off after the level's swipe
 * duration, and each level change grows the blade and its collider.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public sealed class Sword : Weapon
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private CircleCollider2D _collider;
        [SerializeField] private LevelParameters[] _levelParameters;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private GameObject _sword;

        /// <summary>
        /// The monster hit directly by the latest attack. It is cleared when the swipe trigger
        /// meets it, so later entries of that monster deal damage again.
        /// </summary>
        private Monster _attackTarget;
        /// <summary>
        /// The pending coroutine that disables the collider, kept so a new swipe can cancel it.
        /// </summary>
        private IEnumerator _swipeStopper;

        public override int MaxLevel => _levelParameters.Length;

        public override WeaponType Type => WeaponType.Sword;

        protected override void Start()
        {
            base.Start();
            // The collider stays off outside swipes, so it hits only while ActivateSwipe holds it
            // on.
            _collider.enabled = false;
            Level.Changing += LevelOnChanging;
            _audioSource = GetComponent<AudioSource>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Level.Changing -= LevelOnChanging;
            Owner.PerformedAttack -= OwnerOnPerformedAttack;
        }

        public override void Use()
        {
            CameraScript.Shake();
            _animator.Play(_levelParameters[Level - 1].AnimationName);
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
        }

        public override void Initialize(CharacterController owner)
        {
            base.Initialize(owner);
            owner.PerformedAttack += OwnerOnPerformedAttack;
        }

        private void LevelOnChanging(int currentLevel, int nextLevel)
        {
            _sword.transform.localScale *= 1.12f;
            // The radius scales with the blade so the swipe reach matches it: a radius of 1
            // becomes 1.12, then about 1.25 after two level changes.
            _collider.radius *= 1.12f;
        }

        private void OwnerOnPerformedAttack(CharacterController characterController, Monster monster)
        {
            if (false == IsActive)
            {
                return;
            }

            Use();

            if (monster != null)
            {
                monster.ReceiveDamage(Owner.gameObject, Type, _levelParameters[Level - 1].Damage);
            }

            // Set after the direct damage, so this same monster's next trigger entry is skipped
            // once instead of damaging it twice.
            _attackTarget = monster;
            // At level 1 only the attacked monster is hit; higher levels add the swipe.
            if (Level > 1)
            {
                ActivateSwipe(_levelParameters[Level - 1].SwipeDuration);
            }
        }

        private void ActivateSwipe(float time)
        {
            _collider.enabled = true;
            if (_swipeStopper != null)
            {
                // Without stopping the old timer, a swipe started shortly before would switch the
                // collider off partway through the new one.
                MonoSingleton<CoroutinesHolder>.Instance.StopCoroutine(_swipeStopper);
            }

            _swipeStopper = MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(time, () => _collider.enabled = false);
        }

        private void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
            {
                if (myTrigger.gameObject.GetComponent<Monster>())
                {
                    var monster = myTrigger.gameObject.GetComponent<Monster>();
                    // Skips the monster already damaged in OwnerOnPerformedAttack and clears the
                    // mark, so the sword hits it once per attack.
                    if (monster == _attackTarget)
                    {
                        _attackTarget = null;
                    }
                    else
                    {
                        monster.ReceiveDamage(Owner.gameObject, Type, _levelParameters[Level - 1].Damage);
                    }
                }
            }
            else
            if (myTrigger.gameObject.tag == "Tnt")
            {
                // Reached only when the layer is neither 21 nor 9.
                myTrigger.gameObject.SendMessage("Trig");
            }
        }

        [System.Serializable]
        private sealed class LevelParameters
        {
            [SerializeField] private int _damage;
            [SerializeField] private string _animationName;
            [SerializeField] private float _swipeDuration;

            public int Damage => _damage;

            public string AnimationName => _animationName;

            public float SwipeDuration => _swipeDuration;
        }
    }
}
