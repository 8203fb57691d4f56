/*
 * A scroll spell whose only effect is a spawned SharpStar that joins the owner's flying followers.
 * Cast, Use and the other hooks do nothing, Kill only counts kills, and destroying the spell also
 * destroys the star.
 */
using UnityEngine;

public class SharpStarSpell : Scroll
{
    [SerializeField]
    private SharpStar _starPref;
    private SharpStar _star;
    private Transform _transform;
    private Vector3 _sprkSpawnOffset = new Vector3(0, 0.5f, 0);

    public override Assets.Scripts.Player.Spells.SpellType SpellType
    {
        get { return Assets.Scripts.Player.Spells.SpellType.SharpStar; }
    }

    protected override void Start()
    {
        base.Start();
        _star = Instantiate(_starPref, transform.position + new Vector3(0, 0.5f, 0), _starPref.transform.rotation);
        Owner.FlyingFollowers.Add(_star);
        // The star gets the follower count after adding itself, so the first follower receives 1.
        _star.Initialize(Owner, this, Owner.FlyingFollowers.Count);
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
        if (_star != null)
        {
            Destroy(_star.gameObject);
        }
    }
}
