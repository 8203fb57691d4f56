/*
 * Drives a dragon-head breath attack through an Animator. Cast shows the head and plays the charge
 * animation, and BreakCast raises the break flag. Use starts the fire and a 0.2 s loop that
 * re-arms the damage collider. Interrupt, scheduled _useTime after Use, ends that loop and hides
 * the head.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class DragonHeadScroll : Scroll
{
    private Animator _animator;
        
    [SerializeField] private GameObject _dragonHead;
    [SerializeField] private GameObject _collider;
    [SerializeField] private ParticleSystem _fire;
    [SerializeField] private float _useTime;

    private IEnumerator _hideCoroutinePointer;
    private IEnumerator _hitInterruptor;
    private IEnumerator _interruptPointer;

    public override SpellType SpellType => SpellType.DragonBreath;

    protected override void Start()
    {
        base.Start();
            
        _animator = GetComponent<Animator>();
    }

    public override void Cast()
    {
        // Cancels a pending hide left by an earlier Interrupt, so the head is not hidden during
        // this cast.
        CoroutinesHolder.Stop(ref _hideCoroutinePointer);
        _dragonHead.gameObject.SetActive(true);
        _animator.Play("DragonHeadV3");
        _animator.SetBool("Break", false);
    }

    public override void BreakCast()
    {
        _animator.SetBool("Break", true);
    }

    public override void Use()
    {
        base.Use();
        _dragonHead.gameObject.SetActive(true);
        _animator.SetBool("Break", false);
        IsReady = false;
        _animator.Play("DragonHeadFire");
        CoroutinesHolder.AfterSeconds(ref _interruptPointer, _useTime, delegate { Interrupt(); });
        // Turning the collider off and on every 0.2 s lets enemies already inside it register a
        // new hit; with _useTime of 2 that is about ten hits.
        CoroutinesHolder.AfterSeconds(ref _hitInterruptor, 0.2f, delegate { Hit(); });
        _fire.gameObject.SetActive(true);
        _collider.gameObject.SetActive(true);

        KillCounter = 0;

        UiAudioManager.Instance.PlayDragonSound();
        Owner.Jump();
    }

    private void Hit()
    {
        _collider.gameObject.SetActive(false);
        _collider.gameObject.SetActive(true);
        CoroutinesHolder.AfterSeconds(ref _hitInterruptor, 0.2f, delegate { Hit(); });
    }

    public override void Interrupt()
    {
        CoroutinesHolder.Stop(ref _interruptPointer);
        _collider.gameObject.SetActive(false);
        _animator.SetBool("Break", true);
        
        // The head is hidden 1 s after the break flag is set; a Cast within that second cancels
        // this.
        CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 1f,
            delegate { _dragonHead.gameObject.SetActive(false); });
        _fire.gameObject.SetActive(false);

        // IsReady comes back only when enough energy remains for another use.
        if (Energy >= EnergyPerUsage)
        {
            IsReady = true;
        }
        
        
        CoroutinesHolder.Stop(ref _hitInterruptor);
    }
}
