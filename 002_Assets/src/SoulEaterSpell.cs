/*
 * A scroll spell that spawns a SoulEater at Start and links it back to this scroll. The cast hooks
 * are empty, Kill only raises the kill counter, and the spawned object is destroyed along with the
 * spell.
 */
using System.Collections;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

public class SoulEaterSpell : Scroll
{
    [SerializeField]
    private GameObject _castObj;
    [SerializeField]
    private SoulEater _soulEaterPref;
    [SerializeField]
    private Animator _animator;

    private SoulEater _soulEater;

    private IEnumerator _hideCoroutinePointer;
    private IEnumerator _hitInterruptor;

    public override Assets.Scripts.Player.Spells.SpellType SpellType
    {
        get { return Assets.Scripts.Player.Spells.SpellType.SoulEater; }
    }

    protected override void Start()
    {
        base.Start();
        
        // The spawn point is 15 units above and half a unit right of the scroll, and one unit
        // lower on z.
        _soulEater = Instantiate(_soulEaterPref, transform.position + new Vector3(0.5f, 15, -1), _soulEaterPref.transform.rotation);
        _soulEater.Scroll = this;
        _soulEater.Initialize(Owner);
    }

    public override void Cast() { }

    public override void BreakCast() { }

    public override void Use()
    {
    }

    public override void Interrupt()
    {
    }

    public override void Kill()
    {
        KillCounter++;
    }

    void OnDestroy()
    {
        if (_soulEater != null)
        {
            Destroy(_soulEater.gameObject);
        }
    }
}
