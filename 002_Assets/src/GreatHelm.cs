/*
 * A Scroll spell that shows a helm. Cast reveals it and plays the cast animation. Use plays the
 * use animation, enables its collider and schedules Interrupt after 5 seconds. Interrupt disables
 * the collider and hides the helm one second later. Two coroutine handles let these timers be
 * cancelled: Cast stops a pending hide so a quick recast stays visible, and Interrupt stops the
 * 5-second timer when it is called early.
 */
using Assets.Scripts.Extentions;
using System.Collections;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class GreatHelm : Scroll
{
    private Animator _animator;
    [SerializeField]
    private GameObject _greatHelm;
    [SerializeField]
    private GameObject _collider;
    [SerializeField]
    private GameObject _darkness;
    [SerializeField]
    private ParticleSystem _particles;
    private IEnumerator _hideCoroutinePointer;
    private IEnumerator _interruptPointer;

    public override SpellType SpellType => SpellType.GreatHelm;
    protected override void Start()
    {
        base.Start();
        _animator = GetComponent<Animator>();
    }

    public override void Cast()
    {
        CoroutinesHolder.Stop(ref _hideCoroutinePointer);
        _greatHelm.gameObject.SetActive(true);
        _animator.Play("GreatHelmCast");
        _animator.SetBool("Break", false);
    }

    public override void BreakCast()
    {
        _animator.SetBool("Break", true);
    }

    public override void Use()
    {

        IsReady = false;
        _animator.Play("GreatHelmUse");
        CoroutinesHolder.AfterSeconds(ref _interruptPointer, 5f, () => { Interrupt(); });

        _collider.gameObject.SetActive(true);
        base.Use();
        KillCounter = 0;
    }

    public override void Interrupt()
    {
        CoroutinesHolder.Stop(ref _interruptPointer);
        _collider.gameObject.SetActive(false);
        _animator.SetBool("Break", true);

        CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 1f, () => { _greatHelm.gameObject.SetActive(false); });

        // IsReady comes back only if the remaining Energy covers another use. Use clears IsReady
        // before base.Use runs, so a helm that is short on energy stays unready after it ends.
        if (Energy >= EnergyPerUsage)
        {
            IsReady = true;
        }
    }
}
