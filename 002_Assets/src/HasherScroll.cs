/*
 * Runs the spinning-axes scroll through three cancellable timers. Use shows the axes and trails,
 * enables the damage collider, starts a Hit loop every 0.2 seconds, and schedules Interrupt after
 * 2 seconds. Interrupt disables the collider and trails, plays the stop animation, ends the Hit
 * loop, and hides the axes after one second. Cast cancels that pending hide so the axes stay
 * visible for a new cast.
 */
using Assets.Scripts.Extentions;
using System.Collections;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class HasherScroll : Scroll
{
    [SerializeField]
    private GameObject _axes;
    [SerializeField]
    private GameObject _trails;
    [SerializeField]
    private GameObject _collider;
    [SerializeField]
    private AudioSource _spinSource;

    IEnumerator _interruptPointer;
    IEnumerator _interruptPointer2;
    IEnumerator _hitInterruptor;

    private Animator _animator;

    public override SpellType SpellType => SpellType.Carnage;

    protected override void Start()
    {
        base.Start();
        _animator = GetComponent<Animator>();
    }

    private void Update()
    {
        // The mute flag is refreshed each frame, so a sound setting changed mid-spin takes effect
        // at once.
        _spinSource.mute = GameData.Settings.IsSoundsTurnedOff;
    }

    public override void Use()
    {
        base.Use();
        _axes.gameObject.SetActive(true);
        _animator.SetBool("Break", false);
        _axes.gameObject.SetActive(true);
        _animator.Play("HasherSwing");
        // Ends the spin automatically 2 seconds after Use; this is the timer OnDestroy stops.
        CoroutinesHolder.AfterSeconds(ref _interruptPointer, 2f, () => { Interrupt(); });
        // The first Hit runs 0.2 seconds into the spin.
        CoroutinesHolder.AfterSeconds(ref _hitInterruptor, 0.2f, () => { Hit(); });

        KillCounter = 0;
        _collider.gameObject.SetActive(true);
        _trails.gameObject.SetActive(true);
        KillCounter = 0;
    }

    private void Hit()
    {
        // Turning the collider off and on again lets objects still inside it get a fresh enter
        // event, so they can be hit once per tick.
        _collider.gameObject.SetActive(false);
        _collider.gameObject.SetActive(true);
        // Rescheduling into the same field repeats Hit every 0.2 seconds until Interrupt stops
        // _hitInterruptor.
        CoroutinesHolder.AfterSeconds(ref _hitInterruptor, 0.2f, () => { Hit(); });
    }

    public override void Cast()
    {
        // Cancels the one-second axe hide scheduled by a previous Interrupt.
        CoroutinesHolder.Stop(ref _interruptPointer2);
        _axes.gameObject.SetActive(true);
        _animator.Play("HasherCast");
        _animator.SetBool("Break", false);
    }

    public override void BreakCast()
    {
        _animator.SetBool("Break", true);
    }

    public override void Interrupt()
    {
        _collider.gameObject.SetActive(false);
        CoroutinesHolder.AfterSeconds(ref _interruptPointer2, 1f, () => { _axes.gameObject.SetActive(false); });
        _trails.gameObject.SetActive(false);
        _animator.Play("HasherFStop");
        CoroutinesHolder.Stop(ref _hitInterruptor);
    }

    private void OnDestroy()
    {
        // Stops the pending auto-Interrupt so it can't run after this object is gone.
        CoroutinesHolder.Stop(ref _interruptPointer);
    }
}
