/*
 * A scroll spell that spawns a StormButterfly at the scroll's position and adds it to the owner's
 * flying followers. Every cast hook is empty, Kill just increments KillCounter, and OnDestroy
 * removes the butterfly.
 */
using UnityEngine;
using Assets.Scripts.Player.Spells;

public class StormButterflySpell : Scroll
{
    [SerializeField]
    private StormButterfly _butterflyPref;
    private StormButterfly _butterfly;
    private Transform _transform;

    public override Assets.Scripts.Player.Spells.SpellType SpellType
    {
        get { return Assets.Scripts.Player.Spells.SpellType.StormButterfly; }
    }

    protected override void Start()
    {
        base.Start();
        _butterfly = Instantiate(_butterflyPref, transform.position, _butterflyPref.transform.rotation);
        Owner.FlyingFollowers.Add(_butterfly);
        // Initialize runs after the Add, so the index passed counts this butterfly too.
        _butterfly.Initialize(Owner, this, Owner.FlyingFollowers.Count);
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
        if (_butterfly != null)
        {
            Destroy(_butterfly.gameObject);
        }
    }
}
