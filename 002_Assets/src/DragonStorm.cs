/*
 * Runs a spell that releases two dragons. Cast stops any pending hide and shows the dragon
 * visuals. Use spawns two MagicDragon instances that hold this scroll, hides the visuals and plays
 * the dragon sound. Kill only counts kills.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class DragonStorm : Scroll
{
    [SerializeField] private Animator _animator;

    [SerializeField] private GameObject _dragons;

    [SerializeField] private MagicDragon _dragon1Pref;
    [SerializeField] private MagicDragon _dragon2Pref;

    private IEnumerator _hideCoroutinePointer;
    private IEnumerator _hitInterruptor;

    public override SpellType SpellType => SpellType.DragonStorm;

    protected override void Start()
    {
        base.Start();
    }

    public override void Cast()
    {
        CoroutinesHolder.Stop(ref _hideCoroutinePointer);
        _dragons.gameObject.SetActive(true);
        _animator.Play("DragonStormCast");
        _animator.SetBool("Break", false);
    }

    public override void BreakCast()
    {
        _animator.SetBool("Break", true);
    }

    /// <summary>
    /// The Break flag is written false and then true in the same call, so it ends up true.
    /// </summary>
    public override void Use()
    {
        base.Use();
        _dragons.gameObject.SetActive(true);
        _animator.SetBool("Break", false);
        IsReady = false;
        _animator.SetBool("Break", true);
        // The dragons spawn 12.5 units left of the scroll and 1 unit lower on z. One is 5 below
        // and the other 5 above, so a scroll at the origin gives (-12.5,-5,-1) and (-12.5,5,-1).
        var magicDragon1 = Instantiate(_dragon1Pref, transform.position + new Vector3(-12.5f,-5, -1), _dragon1Pref.transform.rotation);
        var magicDragon2 = Instantiate(_dragon2Pref, transform.position + new Vector3(-12.5f,5, -1), _dragon2Pref.transform.rotation);
        // Each dragon holds this scroll in its Scroll field.
        magicDragon1.Scroll = this;
        magicDragon2.Scroll = this;
        _dragons.gameObject.SetActive(false);

        KillCounter = 0;

        UiAudioManager.Instance.PlayDragonSound();
    }

    /// <summary>
    /// This sets only the Break flag; IsReady is left as Use set it.
    /// </summary>
    public override void Interrupt()
    {
        _animator.SetBool("Break", true);
    }

    public override void Kill()
    {
        // This override only increments KillCounter, which Use resets to zero.
        KillCounter++;
    }
}
