/*
 * Runs a lion-head charge spell through its Animator. Cast shows the head and plays the cast clip,
 * and BreakCast raises the Break flag. Use plays the attack, enables the damage collider and calls
 * Owner.Breakthrough. Interrupt winds this down on timers.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using UnityEngine;

public class BreakthroughScroll : Scroll
    {
        private Animator _animator;
        
        [SerializeField] private GameObject _lionHead;
        [SerializeField] private GameObject _collider;
        [SerializeField] private AudioClip _roarSound;
        [SerializeField] private float _dashSpeed;



        /// <summary>
        /// Holds the lion-head hide that Interrupt schedules. Cast passes this field to
        /// CoroutinesHolder.Stop before showing the head again.
        /// </summary>
        private IEnumerator _hideCoroutinePointer;

        public override SpellType SpellType => SpellType.MagicSpear;

        protected override void Start()
        {
            base.Start();

            _animator = GetComponent<Animator>();
        }

        public override void Cast()
        {
            CoroutinesHolder.Stop(ref _hideCoroutinePointer);
            _lionHead.gameObject.SetActive(true);
            _animator.Play("BreakthroughCast");
            _animator.SetBool("Break", false);
        }

        public override void BreakCast()
        {
            _animator.SetBool("Break", true);
        }

        public override void Use()
        {
            base.Use();
            _animator.SetBool("Break", false);
            _lionHead.gameObject.SetActive(true);
            IsReady = false;
            _animator.Play("BreakthroughUse");
            _collider.gameObject.SetActive(true);
            Owner.Breakthrough();

            KillCounter = 0;
        }

        public override void Interrupt()
        {
            // This 0.2 second step is kept in no field, so Cast's Stop call does not reach it. The
            // collider stays enabled until it runs.
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.2f, delegate
            {
                _collider.gameObject.SetActive(false);
                _animator.SetBool("Break", true);
            });

            CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 1f,
                delegate
                {
                    _lionHead.gameObject.SetActive(false);
                });

            // IsReady comes back only while enough energy is left for another use; otherwise it
            // stays false from Use.
            if (Energy >= EnergyPerUsage)
            {
                IsReady = true;
            }
        }
    }
