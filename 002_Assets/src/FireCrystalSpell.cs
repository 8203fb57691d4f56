/*
 * Spawns a fire crystal follower at the spell's position when Start runs. It appends the crystal
 * to the owner's follower list and initializes it with its 1-based place in that list. Kill only
 * increments KillCounter, and OnDestroy destroys the crystal along with the spell.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class FireCrystalSpell : Scroll
{
    [SerializeField] private FireCrystal _crystalPref;

    private FireCrystal _crystal;
    
    private Transform _transform;
    
    public override SpellType SpellType => SpellType.FireCrystal;
    
    protected override void Start()
    {
        base.Start();
        
        _crystal = Instantiate(_crystalPref, this.transform.position, _crystalPref.transform.rotation);
        Owner.FlyingFollowers.Add(_crystal);
        _crystal.Initialize(Owner, this, Owner.FlyingFollowers.Count);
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
        if (_crystal != null)
        {
            Destroy(_crystal.gameObject);
        }
    }
}
