/*
 * Gives the owner a flying sphere follower and a meteor attack that drops projectiles near the
 * player. Start adds the sphere to the owner's follower chain and starts a repeating timer. Each
 * tick of that timer fires one meteor only if the owner has dashed since the last shot. A
 * non-lethal hit can launch a timed burst of meteors. OnDestroy stops the timer, destroys the
 * sphere and drops the static dash subscription.
 */
using System;
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using UnityEngine;

public class ArmageddonSphereSpell : Scroll
{
    [SerializeField] private ArmageddonSphere _spherePref;
    
    private ArmageddonSphere _sphere;

    [SerializeField] private ASMeteor _meteor;

    [SerializeField] private float _attackCooldown;
    [SerializeField] private float _ultimateCooldown;

    [SerializeField] private int _ultimateShotsNum;
    [SerializeField] private float _ultimateShotCooldown;

    private float _curUltimateTimer;

    /// <summary>
    /// True means the next periodic tick fires nothing; a dash or Ultimate clears it, and each
    /// periodic shot sets it again.
    /// </summary>
    private bool _stopped = true;

    private IEnumerator _coroutinePointer;
    
    private Transform _transform;
    
    public override SpellType SpellType => SpellType.ArmageddonSphere;
    
    protected override void Start()
    {
        base.Start();
        
        _sphere = Instantiate(_spherePref, this.transform.position, _spherePref.transform.rotation);
        // Start dereferences Owner, so the owner must be assigned before Unity calls Start; the
        // sphere is appended before Initialize, so the index passed is 1-based.
        Owner.FlyingFollowers.Add(_sphere);
        _sphere.Initialize(Owner, this, Owner.FlyingFollowers.Count);

        CoroutinesHolder.AfterSeconds(ref _coroutinePointer, _attackCooldown, delegate { Shot(true); });
    }

    public override void Initialize(CharacterController owner)
    {
        base.Initialize(owner);

        // Dashed is static and fires for every character, so the handler filters by owner and
        // OnDestroy must unsubscribe.
        CharacterController.Dashed += CharacterControllerOnDashed;
    }
    
    private void CharacterControllerOnDashed(CharacterController characterController)
    {
        if (characterController == Owner && Owner != null)
        {
            _stopped = false;
        }
    }

    private void Shot(bool repeat)
    {
        if (repeat)
        {
            // Rescheduling happens before the _stopped check, so the loop keeps running on ticks
            // that fire nothing.
            CoroutinesHolder.AfterSeconds(ref _coroutinePointer, _attackCooldown, delegate { Shot(true); });
        }

        if (repeat && _stopped)
        {
            return;
        }
        
        var playerPosition = Owner.CachedTransform.position;
        // Example: with the player at x 3, y 5, the meteor appears at an x between 3 and 13, at y
        // 25.
        var projectTile =
            Instantiate(_meteor, new Vector3(UnityEngine.Random.Range(playerPosition.x, playerPosition.x + 10), playerPosition.y + 20, -0.1f), Quaternion.identity);
        
        projectTile.Initialize(this);

        if (repeat)
        {
            _stopped = true;
        }
    }

    private void Update()
    {
        _curUltimateTimer += Time.deltaTime;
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

    public void Attack(Monster monster)
    {
        if (monster != null && !monster.IsDead)
        {
            monster.ReceiveDamage(Owner.gameObject, WeaponType.None, Damage);

            if (monster != null && monster.IsDead)
            {
                Kill();
            }
            else if (_curUltimateTimer >= _ultimateCooldown)
            {
                Ultimate();
            }
        } 
    }

    public virtual void Ultimate()
    {
        _stopped = false;
        // With 3 shots spaced 0.5 s, meteors fall at 0.5, 1.0 and 1.5 s; these Shot(false) calls
        // neither reschedule nor touch _stopped, while clearing _stopped here also lets the next
        // periodic tick fire.
        for (int i = 1; i <= _ultimateShotsNum; i++)
        {
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_ultimateShotCooldown * i, delegate { Shot(false); });
        }
        
        _curUltimateTimer = 0;
    }

    private void OnDestroy()
    {
        CoroutinesHolder.Stop(ref _coroutinePointer);
        if (_sphere != null)
        {
            Destroy(_sphere.gameObject);
        }
        CharacterController.Dashed -= CharacterControllerOnDashed;
    }
}
