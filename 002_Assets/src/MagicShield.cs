/*
 * A Scroll spell that shows a shield. Cast reveals it with the cast animation. Use plays the use
 * animation, enables its collider and schedules Interrupt after 5 seconds. Interrupt disables the
 * collider and spikes and hides the shield one second later. Unlike Cast, Use and Interrupt leave
 * IsReady untouched here, apart from what base.Use does.
 */
using System.Collections;
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class MagicShield : Scroll
{
    private Animator _animator;
    [SerializeField]
    private GameObject _shield;
    [SerializeField]
    private GameObject _collider;
    [SerializeField]
    private GameObject _spikes;
    [SerializeField]
    private ParticleSystem _particles;
    private IEnumerator _interruptPointer;

    public override SpellType SpellType => SpellType.MagicShield;
    protected override void Start()
    {
        base.Start();
        _animator = GetComponent<Animator>();
    }

    public override void Cast()
    {
        _shield.gameObject.SetActive(true);
        _animator.Play("MagicShieldCast");
        _animator.SetBool("Break", false);
    }

    public override void BreakCast()
    {
        _animator.SetBool("Break", true);
    }

    public override void Use()
    {
        _animator.Play("MagicShieldUse");
        // The timer is kept in _interruptPointer so that Interrupt can stop it when it is called
        // before the 5 seconds end.
        CoroutinesHolder.AfterSeconds(ref _interruptPointer, 5f, () => { Interrupt(); });
        
        _collider.gameObject.SetActive(true);
        KillCounter = 0;
        base.Use();
    }

    public override void Interrupt()
    {
        CoroutinesHolder.Stop(ref _interruptPointer);
        _collider.gameObject.SetActive(false);
        _animator.SetBool("Break", true);
        CoroutinesHolder.Instance.AfterSeconds(1f, () => { _shield.gameObject.SetActive(false); });
        _spikes.gameObject.SetActive(false);

    }
}
