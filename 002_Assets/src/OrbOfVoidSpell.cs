using Assets.Scripts.Extentions;
using System.Collections;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

/// <summary>
/// A scroll whose effect is an orb. On Start it spawns one OrbOfVoidCenter 0.5 units above itself
/// and hands it Owner and this scroll. Cast, BreakCast, Use and Interrupt do nothing here, and Kill
/// only raises KillCounter.
/// </summary>
public class OrbOfVoidSpell : Scroll
{
    [SerializeField]
    private OrbOfVoidCenter _orbPref;
    [SerializeField]
    private GameObject _castObj;
    [SerializeField]
    private SoulEater _soulEaterPref;
    [SerializeField]
    private GameObject _spark;
    [SerializeField]
    private float _shotCooldown;

    private IEnumerator _hideCoroutinePointer;
    private IEnumerator _hitInterruptor;

    [SerializeField]
    private Animator _animator;

    public override SpellType SpellType => SpellType.OrbOfVoid;

    protected override void Start()
    {
        base.Start();
        // Instantiated without a parent, the orb moves on its own and destroys itself once Owner
        // is gone.
        var orb = Instantiate(_orbPref, transform.position+new Vector3(0f,0.5f,0f), _orbPref.transform.rotation);
        // Initialize runs right after spawning, before the orb's first Update, which would
        // otherwise destroy it.
        orb.Initialize(Owner, this);
        _transform = transform;
    }

    private Transform _transform;
    private Vector3 _sprkSpawnOffset = new Vector3(0f, 0.5f, 0f);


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
        // The count only grows here, since no member of this class resets it.
        KillCounter++;
    }
}
