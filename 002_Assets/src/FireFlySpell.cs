/*
 * Spawns a firefly follower where the spell stands once Start runs. It appends the firefly to the
 * owner's follower list and passes the new list count as its 1-based index. Kill only increments
 * KillCounter, and OnDestroy destroys the firefly so it does not outlive the spell.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class FireFlySpell : Scroll
{
    [SerializeField] private FireFly _fireFlyPref;

    private FireFly _fireFly;
    
    private Transform _transform;
    
    public override SpellType SpellType => SpellType.FireFly;
    
    protected override void Start()
    {
        base.Start();
        
        _fireFly = Instantiate(_fireFlyPref, this.transform.position, _fireFlyPref.transform.rotation);
        Owner.FlyingFollowers.Add(_fireFly);
        _fireFly.Initialize(Owner, this, Owner.FlyingFollowers.Count);
    }

    public override void Cast()
    {
        
    }

    public override void BreakCast()
    {
        
    }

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

    private void OnDestroy()
    {
        if (_fireFly != null)
        {
            Destroy(_fireFly.gameObject);
        }
    }
}
