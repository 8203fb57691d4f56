/*
 * Runs a two-axe dive spell. Cast shows both axes and plays the cast animation, and BreakCast
 * raises the Break flag. Use plays the slash, calls Owner.Dive, plays the sound unless sounds are
 * off, and enables the damage collider. Interrupt shakes the camera, turns off the collider and
 * swaps the axes for spawned ghost copies.
 */
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class DiveScroll : Scroll
{
    private Animator _animator;
    
    [SerializeField] private GameObject _leftaxe;
    [SerializeField] private GameObject _rightaxe;
    [SerializeField] private Vector2 _diveForce;
    [SerializeField] private GameObject _collider;
    [SerializeField] private GhostAxeScript _ghostAxe;
    /// <summary>
    /// The ghost axes take these fixed rotations, not the live axes' rotations.
    /// </summary>
    [SerializeField] private Quaternion _leftGhostAxeRotation;
    [SerializeField] private Quaternion _rightGhostAxeRotation;
    /// <summary>
    /// These offsets are added to each axe's world position when its ghost is spawned. For example,
    /// an axe at (2,1,0) with a shift of (0.5,0,0) spawns its ghost at (2.5,1,0).
    /// </summary>
    [SerializeField] private Vector3 _leftGhostAxeShift;
    [SerializeField] private Vector3 _righGhostAxeShift;

    public override SpellType SpellType => SpellType.Dive;

    protected override void Start()
    {
        base.Start();
           
        _animator = GetComponent<Animator>();
    }
        
    public override void Cast()
    {
        _leftaxe.gameObject.SetActive(true);
        _rightaxe.gameObject.SetActive(true);
        _animator.Play("DiveScrollCast");
        _animator.SetBool("Break", false);
    }

    public override void BreakCast()
    {
        _animator.SetBool("Break", true);
    }

    public override void Use()
    {
        base.Use();
        _leftaxe.gameObject.SetActive(true);
        _rightaxe.gameObject.SetActive(true);
        _animator.SetBool("Break", false);
        IsReady = false;
        _animator.Play("DiveScrollSlash");
        Owner.Dive();
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            AudioSource.Play();
        }
        _collider.gameObject.SetActive(true);

        // KillCounter restarts at zero on each use.
        KillCounter = 0;
    }

    public override void Interrupt()
    {
        CameraScript.Shake();
        _collider.gameObject.SetActive(false);
        var ghost1 = Instantiate(_ghostAxe, _leftaxe.transform.position + _leftGhostAxeShift, Quaternion.identity);
        var ghost2 = Instantiate(_ghostAxe, _rightaxe.transform.position + _righGhostAxeShift, Quaternion.identity);
        // Each ghost takes its axe's local scale, so it keeps the same size and any mirroring the
        // axe has.
        ghost1.gameObject.transform.localScale = _leftaxe.transform.localScale;
        ghost2.gameObject.transform.localScale = _rightaxe.transform.localScale;
        ghost1.gameObject.transform.rotation = _leftGhostAxeRotation;
        ghost2.gameObject.transform.rotation = _rightGhostAxeRotation;
        // The real axes are hidden only after their positions and scales have been copied to the
        // ghosts.
        _leftaxe.gameObject.SetActive(false);
        _rightaxe.gameObject.SetActive(false);

        // IsReady returns only while enough energy is left for another use.
        if (Energy >= EnergyPerUsage)
        {
            IsReady = true;
        }
    }
}
