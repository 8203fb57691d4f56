/*
 * A Scroll spell that charges a hammer and throws it. Cast shows the hammer and starts a timer
 * that Update advances. Once the timer passes CastTimeout, SetReady enables the collider and
 * starts a Hit loop that re-arms it every 0.2 seconds. Use spawns a HammerSpellProjectile, gives
 * it this scroll for damage and kill credit, hides the hammer and stops the loop; BreakCast and
 * Interrupt also stop the loop.
 */
using Assets.Scripts.Extentions;
using System.Collections;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class HammerSpell : Scroll
{
    private Animator _animator;
    [SerializeField]
    private GameObject _hammer;
    [SerializeField]
    private HammerSpellProjectile _hammerProjectilePref;
    [SerializeField]
    private GameObject _collider;
    [SerializeField]
    private AudioSource _spinSource;

    private float _castTimer;
    private bool _isCast;
    private bool _isCastReady;

    private IEnumerator _hideCoroutinePointer;
    private IEnumerator _hitInterruptor;

    public override SpellType SpellType => SpellType.Mjolnir;

    protected override void Start()
    {
        base.Start();
        _animator = GetComponent<Animator>();
    }

    private void Update()
    {
        // Read every frame, so the looping spin audio follows a change to the setting while the
        // spell is active.
        _spinSource.mute = GameData.Settings.IsSoundsTurnedOff;
        if (_isCast)
        {
            _castTimer += Time.deltaTime;
        }

        // SetReady clears _isCast, so it runs once per Cast. For example, with CastTimeout 1 it
        // runs on the first frame where the summed deltaTime passes 1 second.
        if (_isCast && _castTimer > CastTimeout)
        {
            SetReady();
        }


    }

    public override void Cast()
    {
        CoroutinesHolder.Stop(ref _hideCoroutinePointer);
        _hammer.gameObject.SetActive(true);
        _animator.Play("HammerCast");
        _animator.SetBool("Break", false);
        _isCast = true;
        _castTimer = 0f;
    }

    public override void BreakCast()
    {
        _animator.SetBool("Break", true);
        _isCast = false;
        _castTimer = 0f;
        _collider.gameObject.SetActive(false);
        CoroutinesHolder.Stop(ref _hitInterruptor);
    }

    private void SetReady()
    {
        
        _isCast = false;
        _castTimer = 0f;
        _collider.gameObject.SetActive(true);
        CoroutinesHolder.AfterSeconds(ref _hitInterruptor, 0.2f, () => { Hit(); });
    }

    public override void Use()
    {
        base.Use();
        _hammer.gameObject.SetActive(true);
        _animator.SetBool("Break", false);
        _castTimer = 0f;
        IsReady = false;
        _collider.gameObject.SetActive(false);
        _animator.Play("HammerIdle");
        // The projectile spawns one unit lower on z than this object and uses the prefab's own
        // rotation, not this object's.
        var projectile = Instantiate(_hammerProjectilePref, transform.position + new Vector3(0, 0f, -1f), _hammerProjectilePref.transform.rotation);
        projectile._scroll = this;
        _hammer.gameObject.SetActive(false);
        _isCastReady = false;
        KillCounter = 0;
        CoroutinesHolder.Stop(ref _hitInterruptor);
    }

    private void Hit()
    {
        // Turning the collider off and back on makes Unity raise trigger entry again for objects
        // still inside it. This way a monster that stays in place is hit again every 0.2 seconds.
        _collider.gameObject.SetActive(false);
        _collider.gameObject.SetActive(true);
        CoroutinesHolder.AfterSeconds(ref _hitInterruptor, 0.2f, () => { Hit(); });
    }

    public override void Interrupt()
    {
        _collider.gameObject.SetActive(false);
        _animator.SetBool("Break", true);

        CoroutinesHolder.AfterSeconds(ref _hideCoroutinePointer, 1f, () => { _hammer.gameObject.SetActive(false); });
        CoroutinesHolder.Stop(ref _hitInterruptor);
    }
}
