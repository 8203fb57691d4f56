/*
 * Runs one jumping enemy as a Unit component. FixedUpdate steps it through a loop of waiting on
 * the ground, winding up (Push), jumping, hovering on reduced gravity and dropping, and collision
 * callbacks call Grounded to close the loop. Damage arrives through ReceiveDamage or collision and
 * trigger callbacks, lowers HitPoints and hands off to Death, which sends bosses and abyss sources
 * to FallDeath. Death raises the static Died event, drops coins and applies a death effect chosen
 * from the player character's Id. The speech methods share NewDialog and _speechTimer, so only one
 * bubble is alive at a time.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Monsters.DeathEffects;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using Assets.Scripts.Units;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Monster : Unit
{

    /// <summary>
    /// Upward force for the next Jump; when Series is non-empty it is overwritten from Series on
    /// every jump.
    /// </summary>
    public float VertForce;
    /// <summary>
    /// Seconds since the current jump began; it grows only while _jumping and Grounded resets it.
    /// Landing counts only above 0.2 and hovering starts only above 0.3.
    /// </summary>
    public float JumpTime;

    public bool _jumping;
    public float HitPoints = 1f;
    /// <summary>
    /// When set, Start multiplies HitPoints by _additionalScaledBase plus a step that grows by one
    /// for every 100 game points.
    /// </summary>
    [SerializeField] private bool _isHealthScaled;
    [SerializeField] private float _additionalScaledBase;

    /// <summary>
    /// Wind-up phase: while true, FixedUpdate counts up to PushTime and then calls Jump.
    /// </summary>
    public bool _pushing = false;
    public float PushTime;
    private float _curPushTime;
    /// <summary>
    /// Jump forces used in turn, one per jump, indexed by SeriesPhase; when Shield is set,
    /// NonShieldPhase is read with the same index, so it needs at least Series.Length entries.
    /// </summary>
    public float[] Series;
    public int SeriesPhase;

    private Animator _anim;
        
    public bool isGrounded;

    /// <summary>
    /// Upper bound of the random wait on the ground before the next Push.
    /// </summary>
    public float _groundedTimeout;
    private float _groundedTimer;

    private bool _hover;
    private bool _drop;
    /// <summary>
    /// Seconds spent at low gravity before the monster drops.
    /// </summary>
    public float HoverTimeout;
    private float _hoverTimer;
    
    public bool IsDead = false;
    public bool IsDisappeared;
    /// <summary>
    /// Set on a side hit by the player and cleared by Update after 0.2 s, so
    /// CharacterController.Attack runs at most once in that window.
    /// </summary>
    private bool _isHit;
    private float HitedTimer;

    protected Transform _transform;
    public GameObject FatalityObj;
    public AudioClip JumpSound;
    public GameObject Shield;
    public bool [] NonShieldPhase;
    public bool ShieldOn;
    protected Rigidbody2D _rigidbody;
    /// <summary>
    /// Master switch: FixedUpdate skips all movement, detonation and speech-timer logic while this
    /// is false.
    /// </summary>
    public bool IsJumping = true;
    public int Coins;
    public bool IsBoss;
    public GameObject Flash;
    private Animator _flashAnim;
    /// <summary>
    /// Set when the player lands on top; cleared once vertical velocity is exactly zero, which also
    /// grounds the monster.
    /// </summary>
    public bool _isPressing = false;
    public TntScript TnT;
    private bool _isDetonating;
    private float _detonateTimer;
    /// <summary>
    /// Seconds after Detonate before FixedUpdate calls TnT.Detonate; it calls again on every later
    /// step while TnT is set.
    /// </summary>
    public float DetonateTimeout;
    public GameObject AxeWeapon;
    public GameObject ClubWeapon;
    protected BoxCollider2D _boxCollider;
    private AudioSource _audioSource;
    public DialogScript Dialog;
    public GameObject Mouth;
    public Transform LcTransform;
    /// <summary>
    /// Counts down from _speechTimeout in FixedUpdate; Mockery and MonsterTaunt speak only at zero
    /// or below.
    /// </summary>
    private float _speechTimer;
    private float _speechTimeout = 3f;
    public ParticleSystem WhiteBloodParticles;
    /// <summary>
    /// Set while the monster is off screen; FixedUpdate destroys it after more than 4 s of
    /// accumulated time, and becoming visible resets both fields.
    /// </summary>
    [SerializeField] private bool _toDestroy;
    [SerializeField] private float _toDestroyTimer;

    [SerializeField] private bool _isCombat;
    /// <summary>
    /// Horizontal push applied while jumping in combat mode; a BossStop trigger flips it to point
    /// in the negative direction.
    /// </summary>
    public Vector2 CombatSpeed;
    /// <summary>
    /// The one live speech bubble; every speech method destroys it before creating a new one.
    /// </summary>
    private DialogScript NewDialog;
    public Sprite SheepSprite;
    public AudioClip SheepSound;
    private bool _isSheep;

    public HelmScript Helm;
    [SerializeField] private GameObject _hat;
    [SerializeField] private GameObject _wideEyes;
    [SerializeField] private GameObject _closedEyes;
    [SerializeField] private GameObject _sleepingParticles;
    /// <summary>
    /// While true, FixedUpdate does nothing; damage, player contact and death triggers end it
    /// through BreackSleep.
    /// </summary>
    [SerializeField] private bool _isSleeping;
    [SerializeField] private bool _isBig;
    [SerializeField] private bool _isHairy;
    [SerializeField] public bool _isSkeleton;

    /// <summary>
    /// Set when the last upward contact came from layer 23, and multiplies the next jump force by
    /// 1.5.
    /// </summary>
    private bool _isBaloonJump;

    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private Collider2D _selfDeathTrigger;
    /// <summary>
    /// A y of zero counts as unset and is replaced in Start with (0, 0.66).
    /// </summary>
    [SerializeField] private Vector2 _centerOfMass;
    [SerializeField] private GameObject _flail;
    [SerializeField] private GameObject _flail2;
    [SerializeField] private WitchDoctorComponent _witchDoctor;

    public Animator FlashAnimator => _flashAnim;
    public bool IsArmed => AxeWeapon != null || ClubWeapon != null;
    public bool IsHairy => _isHairy;
    public bool HasHelmet => Helm != null;
    public bool HasShield => Shield != null;
    public bool IsBig => _isBig;

    public SpriteRenderer SpriteRenderer => _spriteRenderer;

    /// <summary>
    /// Raised once per death by Death or FallDeath with the monster, the source object (null for
    /// sourceless and TnT deaths) and the death type.
    /// </summary>
    public static event Action<Monster, GameObject, DeathType> Died;
    /// <summary>
    /// Handle of the pending wide-eyes close; it is stopped before each restart so only one is
    /// scheduled.
    /// </summary>
    private IEnumerator _whideEyesCorotinePointer;

    protected virtual void Start()
    {
        if (_isHealthScaled)
        {
            // Example: GameController.Points 250 and base 1 give ceil(251 / 100) = 3, so the
            // multiplier is 4 and HitPoints 1 becomes 4.
            HitPoints *= _additionalScaledBase + Mathf.Ceil(((int) GameController.Points + 1) / 100f);
        }

        if (_spriteRenderer == null)
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (LevelController.CurrentWorldName == WorldName.Volcano)
        {
            _spriteRenderer.color = GameController.VolcanoColorStatic;
        }

        // Registers the monster in the shared monster list before the rest of the setup runs.
        SpawnController.AllMonsters.Add(this);
        LcTransform = LevelController.Instance.transform;
        _transform = transform;
        _anim = GetComponent<Animator>();
        _rigidbody = GetComponent<Rigidbody2D>();
        if (_centerOfMass.y == 0f)
        {
            _centerOfMass = new Vector2(0, 0.66f);
        }

        _rigidbody.centerOfMass = _centerOfMass;
        _flashAnim = Flash.GetComponent<Animator>();
        _boxCollider = GetComponent<BoxCollider2D>();
        _audioSource = GetComponent<AudioSource>();
        // With blood off, the white particle object is switched on; ReceiveDamage then plays it
        // instead of spawning blood.
        if (GameController.IsNoBlood)
        {
            WhiteBloodParticles.gameObject.SetActive(true);
        }

        // Bosses start 20 units higher and are forced downward, so they fall into the scene.
        if (IsBoss)
        {
            _transform.position += new Vector3(0, 20, 0);
            _rigidbody.AddForce(new Vector2(0, -5000));
        }
    }

    protected virtual void FixedUpdate()
    {
        if (_toDestroy)
        {
            _toDestroyTimer += Time.deltaTime;
            if (_toDestroyTimer > 4f)
            {
                Destroy(gameObject);
            }
        }

        // All of the movement loop below runs only while jumping is enabled and the monster is
        // awake.
        if (IsJumping && !_isSleeping)
        {
            if (_pushing)
            {
                _curPushTime += Time.deltaTime;
                // When the wind-up time is reached, the flags and animation are reset before Jump,
                // so the next Push starts from zero.
                if (_curPushTime >= PushTime)
                {
                    _pushing = false;
                    _curPushTime = 0;
                    _anim.SetBool("Pushing", false);
                    Jump();
                }
            }

            if (_isPressing)
            {
                // An exact zero test: the press ends only on a frame where vertical velocity is
                // exactly 0, and the ground wait is then re-rolled.
                if (_rigidbody.velocity.y == 0f)
                {
                    _isPressing = false;
                    isGrounded = true;
                    _groundedTimer = Random.Range(0f, _groundedTimeout);
                }
            }

            if (_jumping)
            {
                JumpTime += Time.deltaTime;
                if (!_drop && !_hover)
                {
                    // Hover begins once the monster falls after at least 0.3 s of jump; gravity is
                    // cut to a tenth here and multiplied by 10 when the hover ends, so the two
                    // scalings must stay paired. Example: gravity 2 becomes 0.2, then 2 again.
                    if (_rigidbody.velocity.y < 0 && JumpTime > 0.3f)
                    {
                        _isPressing = false;
                        _hover = true;
                        _rigidbody.gravityScale *= 0.1f;
                        MonsterTaunt();
                    }
                }

                if (_hover)
                {
                    _hoverTimer += Time.deltaTime;
                    if (_hoverTimer >= HoverTimeout)
                    {
                        _hover = false;
                        _drop = true;
                        _rigidbody.gravityScale *= 10f;
                        _hoverTimer = 0f;
                    }
                }

                if (_isCombat && GameController.isGameStarted && !IsDead)
                {
                    // Accelerates by twice CombatSpeed per second until |vx| reaches
                    // |CombatSpeed.x|. Example: CombatSpeed (3, 0) and a step of 0.02 add 0.12 per
                    // step, so about 25 steps are needed to reach 3.
                    if (Math.Abs(_rigidbody.velocity.x) < Math.Abs(CombatSpeed.x))
                    {
                        _rigidbody.velocity += CombatSpeed * 2f * Time.deltaTime;
                    }
                }
            }

            if (isGrounded)
            {
                // Counts the random ground wait down; at zero Push clears isGrounded, so it fires
                // only once.
                _groundedTimer -= Time.deltaTime;
                if (_groundedTimer <= 0)
                {
                    Push();
                }
            }

            if (_isDetonating && !IsDead)
            {
                _detonateTimer += Time.deltaTime;
                if (_detonateTimer > DetonateTimeout && TnT)
                {
                    TnT.Detonate();
                }
            }

            if (_speechTimer > 0)
            {
                _speechTimer -= Time.deltaTime;
            }
        }
    }

    private void Update()
    {
        // Clears the side-hit cooldown after 0.2 s of frame time.
        if (_isHit)
        {
            HitedTimer += Time.deltaTime;
            if (HitedTimer > 0.2f)
            {
                _isHit = false;
                HitedTimer = 0f;
            }
        }
    }

    private void Jump()
    {
        // Dead monsters skip the series step but still get the upward force below.
        if (Series.Length > 0 && !IsDead)
        {
            VertForce = Series[SeriesPhase];
            if (Shield)
            {
                // The shield is off on phases marked true in NonShieldPhase and on for all others.
                if (NonShieldPhase[SeriesPhase])
                {
                    Shield.SetActive(false);
                    ShieldOn = false;
                }
                else
                {
                    Shield.SetActive(true);
                    ShieldOn = true;
                }
            }

            // Cycles the phase. Example: with three entries it goes 0, 1, 2, then back to 0.
            if (SeriesPhase < Series.Length - 1)
            {
                SeriesPhase++;
            }
            else if (SeriesPhase == Series.Length - 1)
            {
                SeriesPhase = 0;
            }
        }

        float force = 1;
        if (_isBaloonJump)
        {
            force *= 1.5f;
        }

        // Clearing _drop and setting _jumping restarts the hover check for this jump.
        _drop = false;
        _jumping = true;
        isGrounded = false;
        _rigidbody.AddForce(new Vector2(0, VertForce * force));
        if (!GameData.Settings.IsSoundsTurnedOff) _audioSource.PlayOneShot(JumpSound);
    }

    private void Push()
    {
        // Clearing isGrounded stops the ground countdown while the wind-up runs.
        isGrounded = false;
        _pushing = true;
        _anim.SetBool("Pushing", true);
    }

    public void Destr()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Marks the monster dead and starts the death animation without raising Died, dropping coins
    /// or applying a death effect.
    /// </summary>
    public void FrontHit()
    {
        IsDead = true;
        _anim.SetBool("Death1", true);
        _anim.SetBool("Pushing", false);
    }

    public override void ReceiveDamage(GameObject source, WeaponType weaponType, float damageAmount)
    {
        if (IsDisappeared)
        {
            return;
        }

        // While the shield is on, every weapon except Bomb does nothing.
        if (weaponType != WeaponType.Bomb && ShieldOn)
        {
            return;
        }

        // Any hit that gets past the shield wakes a sleeping monster.
        if (_isSleeping)
        {
            BreackSleep();
        }

        if (!IsDead)
        {
            WideEyesBlink();
        }

        _flashAnim.Play("Flash");
        CameraScript.Shake();
        HitPoints -= damageAmount;
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
        var isBleeding = true;
        // Knife hits from the viking, santa or penguin armor characters do not bleed; with no
        // source, the hit always counts as bleeding.
        if (source != null)
        {
            var charController = source.GetComponent<CharacterController>();
            isBleeding = !(weaponType == WeaponType.Knives &&
                           charController != null &&
                           (charController.Id == "viking_armor"
                            || charController.Id == "santa_armor"
                            || charController.Id == "penguin_armor"));
        }

        // Blood is spawned only if blood is on, the hit bleeds, the player character is not
        // santa_armor and the monster is not a skeleton; in every other case white particles play.
        if (!GameController.IsNoBlood && isBleeding && GameController.PlayerCharacter.Id != "santa_armor" && !_isSkeleton)
        {
            BloodManagerScript.BloodSpawn(Random.Range(6, 14), _transform.position);
        }
        else
        {
            WhiteBloodParticles.Play();
        }

        if (HitPoints > 0)
        {
            // The helmet comes off when exactly 1 HP is left. Example: 3 HP and a hit of 2 leave
            // 1, so the helm is knocked off and cleared so this cannot repeat.
            if (ExtentionMethods.IsEqual(HitPoints, 1f) && Helm)
            {
                Helm.KnockOff();
                Helm = null;
            }
        }
        else
        {
            Death(source, weaponType);
        }
    }

    /// <summary>
    /// Sources named BossDeath or FallTrigger, and any boss, go to FallDeath; every other death
    /// takes the effect path below.
    /// </summary>
    public void Death(GameObject source, WeaponType weaponType = WeaponType.None)
    {
        if (source != null)
        {
            if (source.name == "BossDeath" || source.name == "FallTrigger")
            {
                FallDeath(source);
                return;
            }
        }

        if (IsBoss)
        {
            FallDeath(source);
            return;
        }

        // Guards against a second death; IsDead is set only at the end, because LastCry speaks
        // only while it is still false.
        if (!IsDead)
        {
            DeathType deathType;
            if (source == null)
            {
                // With no source, the death type comes from the weapon type alone.
                deathType = weaponType.ToDeathType();
                Died.SafeInvoke(this, null, deathType);
            }
            else
            {
                // A source with an Explosion component is reported as TnT with a null source; a
                // source tagged WindmillBlade is reported as Windmill.
                var explosive = source.GetComponent<Explosion>();
                if (explosive == null)
                {
                    deathType = weaponType.ToDeathType();
                    Died.SafeInvoke(this, source, source.CompareTag("WindmillBlade") ? DeathType.Windmill : deathType);
                }
                else
                {
                    deathType = DeathType.TnT;
                    Died.SafeInvoke(this, null, DeathType.TnT);
                }
            }
            

            LastCry();
            if (AxeWeapon)
            {
                AxeWeapon.gameObject.SetActive(false);
            }

            if (ClubWeapon)
            {
                ClubWeapon.gameObject.SetActive(false);
            }

            if (_flail)
            {
                _flail.gameObject.SetActive(false);
            }

            if (_selfDeathTrigger)
            {
                _selfDeathTrigger.enabled = false;
            }

            DropCoin();
            if (Shield)
            {
                Shield.gameObject.SetActive(false);
            }
            
            if (Helm)
            {
                Helm.KnockOff();
                Helm = null;
            }

            // A DeathEffect already on the object is reused; otherwise the player character Id
            // selects a factory from _deathEffects, and unknown Ids get DefaultDeathEffect.
            var deathEffect = GetComponent<DeathEffect>();
            if (deathEffect == null)
            {
                deathEffect = _deathEffects.ContainsKey(GameController.PlayerCharacter.Id) 
                                  ? _deathEffects[GameController.PlayerCharacter.Id](this) 
                                  : gameObject.AddComponent<DefaultDeathEffect>();
            }
            deathEffect.Apply(source, deathType);

            // Checked after the effect is applied; when set, the blink is cancelled and the eyes
            // and hat are hidden.
            if (IsDisappeared)
            {
                CoroutinesHolder.Stop(ref _whideEyesCorotinePointer);
                if (_wideEyes != null)
                {
                    _wideEyes.gameObject.SetActive(false);
                }

                if (_hat != null)
                {
                    _hat.SetActive(false);
                }
            }

            IsDead = true;
        }
    }

    /// <summary>
    /// Death into the abyss. Flails with a BoxCollider2D keep showing but stop colliding; otherwise
    /// they are hidden. Gravity is set to 3 and the collider becomes a trigger, so the body falls
    /// through the ground.
    /// </summary>
    public void FallDeath(GameObject source)
    {
        if(!IsDead){
		LastCry ();
		DropCoin ();
		if (Shield) {
			Shield.gameObject.SetActive (false);
		}
		if(_flail && _flail.GetComponent<BoxCollider2D>()){
			_flail.GetComponent<BoxCollider2D> ().enabled = false;
		}else if(_flail){
			_flail.gameObject.SetActive (false);
		}

		if (_flail2 && _flail2.GetComponent<BoxCollider2D> ()) {
			_flail2.GetComponent<BoxCollider2D> ().enabled = false;
		} else if (_flail2) {
			_flail2.gameObject.SetActive (false);
		}

			if (_selfDeathTrigger) {
				_selfDeathTrigger.gameObject.SetActive (false);
			}
		_rigidbody.gravityScale = 3;
		IsDead = true;
		if(!IsBoss){
		// Non-bosses are allowed to rotate and get a random torque from 0 to 199.
		_rigidbody.fixedAngle = false;
		int torque = Random.Range (0, 200);
		_rigidbody.AddTorque(torque);
		}else{
			
			// Bosses open their eyes (which also schedules destruction after 3 s when _wideEyes
			// exists), lose their velocity and get a single upward kick before falling.
			WideOpeneyes ();
			_rigidbody.velocity *= 0f;
			_rigidbody.AddForce(new Vector2 (0,1000));
	}
			_boxCollider.isTrigger = true;
		
		WhiteBloodParticles.Play();
            Died.SafeInvoke(this, source, DeathType.Abyss);
        }
	}

	private void DropCoin(){
		// The upper bound of the integer range is exclusive, so this drops 0 to Coins inclusive.
		// Example: Coins 3 gives 0, 1, 2 or 3.
		int coinsD = Random.Range (0, Coins + 1);
		CoinPullScript.Instance.SmallCoinSpawn (coinsD, _transform.position);
	}

    /// <summary>
    /// Holds the eyes open for good; destruction after 3 s is scheduled only when the eyes object
    /// exists.
    /// </summary>
    private void WideOpeneyes()
    {
        if (_wideEyes == null)
        {
            return;
        }

        CoroutinesHolder.Stop(ref _whideEyesCorotinePointer);
        _wideEyes.gameObject.SetActive(true);
        Destroy(gameObject, 3f);
    }

    private void WideEyesBlink()
    {
        // Random.Range(0, 2) yields 0 or 1, so about half of the calls skip the blink.
        if (_wideEyes == null || Random.Range(0,2) == 1)
        {
            return;
        }
        _wideEyes.gameObject.SetActive(true);
        // The previous close is cancelled first, so rapid hits extend the blink to 0.2 s after the
        // last one instead of closing early.
        CoroutinesHolder.Stop(ref _whideEyesCorotinePointer);
        CoroutinesHolder.AfterSeconds(ref _whideEyesCorotinePointer, 0.2f, () =>
        {
            _wideEyes.gameObject.SetActive(false);
        });
    }

    private void BreackSleep()
    {
        _isSleeping = false;
        _sleepingParticles.SetActive(false);
        _closedEyes.SetActive(false);
        WideEyesBlink();
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (!IsDead)
        {
            // Each contact point is examined on its own, so one collision can trigger both the
            // side-hit and the landing logic.
            foreach (ContactPoint2D contact in coll.contacts)
            {
                if (coll.gameObject.layer == (int)Layer.Player && _isSleeping)
                {
                    BreackSleep();
                }

                if (contact.normal.x > 0)
                {
                    // Only a normal that is exactly horizontal with positive x counts as a side
                    // hit; such a contact skips the landing checks below through continue.
                    if (contact.normal.y == 0)
                    {
                        if (coll.gameObject.layer == (int)Layer.Player)
                        {
                            // The weapon is read before Attack so that the Bump decision uses the
                            // weapon that made this hit.
                            Weapon weapon = coll.gameObject.GetComponent<CharacterController>().GetActiveWeapon();
                            if (!_isHit)
                            {
                                coll.gameObject.GetComponent<CharacterController>().Attack(this);
                                _isHit = true;
                                // The player is bumped back if the monster survived or the weapon
                                // was the Hammer.
                                if (HitPoints > 0 || weapon.Type == WeaponType.Hammer)
                                {
                                    GameController.PlayerCharacter.Bump();
                                }
                            }
                        }

                        continue;
                    }
                }

                if (contact.normal.y > 0)
                {
                    
                    // A player on top starts a press: a downward force of 600, a mockery line if
                    // the player is alive, and AboveHit on the player, all once until _isPressing
                    // clears.
                    if (coll.gameObject.layer == (int)Layer.Player && !_isPressing)
                    {
                        _isPressing = true;
                        _rigidbody.AddForce(new Vector2(0, -600));
                        if (!GameController.PlayerCharacter.IsDead)
                        {
                            KillerMockery();
                        }

                        GameController.PlayerCharacter.AboveHit();
                    }

                    // Contacts in the first 0.2 s of a jump are ignored, so the takeoff surface
                    // does not cancel the jump at once.
                    if (JumpTime > 0.2f)
                    {
                        Grounded();
                    }

                    if(coll.gameObject.layer == 23){
                        _isBaloonJump = true;
                    }else{
                        _isBaloonJump = false;
                    }
                }
            }
        }
    }

    private void Grounded()
    {
        // Summons only on the change from airborne to grounded, because OnCollisionStay2D calls
        // Grounded repeatedly.
        if (_witchDoctor && !isGrounded)
        {
            _witchDoctor.Summon(0);
        }
        JumpTime = 0f;
        _drop = false;
        isGrounded = true;
        _jumping = false;
        // Each landing re-rolls the ground wait anywhere from 0 to _groundedTimeout.
        _groundedTimer = Random.Range(0f, _groundedTimeout);
    }

    private void OnCollisionStay2D(Collision2D Coll)
    {
        // Keeps landing the monster on every step it rests on an upward-facing surface once the
        // jump is over 0.2 s old.
        if(JumpTime > 0.2f){
		foreach (ContactPoint2D contact in Coll.contacts){
			if (contact.normal.y > 0) {
					Grounded ();
			}
		}
	  }
    }

    private void OnTriggerEnter2D(Collider2D myTrigger)
    {
        // Layer 28 kills with no source and weapon None; layer 26 or a BossDeath tag passes the
        // trigger's object as the source, so the name checks in Death can route it.
        if (myTrigger.gameObject.layer == 28)
        {
            Death(null);
            if (_isSleeping)
            {
                BreackSleep();
            }
        }
        else if (myTrigger.gameObject.layer == 26 || myTrigger.gameObject.CompareTag("BossDeath"))
        {
            Death(myTrigger.gameObject);
            if (_isSleeping)
            {
                BreackSleep();
            }
        }
        else if (myTrigger.gameObject.layer == 15)
        {
            // Layer 15 kills on any trigger except the monster's own _selfDeathTrigger.
            if (_selfDeathTrigger != null)
            {
                if (myTrigger != _selfDeathTrigger)
                {
                    Death(myTrigger.gameObject);
                    if (_isSleeping)
                    {
                        BreackSleep();
                    }
                }
            }
            else
            {
                Death(myTrigger.gameObject);
                if (_isSleeping)
                {
                    BreackSleep();
                }
            }

        }
        else if (myTrigger.gameObject.CompareTag("BossStop"))
        {
            // Flips direction only while it is positive, so repeated BossStop hits keep it
            // pointing the same way.
            if (CombatSpeed.x > 0)
            {
                CombatSpeed *= -1;
            }
        }
    }

    /// <summary>
    /// Arms the countdown that FixedUpdate checks against DetonateTimeout and starts the warning
    /// flash.
    /// </summary>
    public void Detonate()
    {
        _isDetonating = true;
        _flashAnim.Play("TriggeredFlashing");
    }

    public void Combat()
    {
        _isCombat = true;
    }

    public void Mockery()
    {
        if (_speechTimer <= 0f && Mouth)
        {
            //Check if player distance is close enough
            if (_transform.position.x - LcTransform.position.x < 6)
            {
                if (transform.position.x - LcTransform.position.x > -2)
                {
                    string words = SpeechControllerScript.MonsterMockery();
                    if (!IsDead && words != null && !_isSleeping)
                    {
                        if (NewDialog)
                        {
                            Destroy(NewDialog.gameObject);
                        }

                        NewDialog = Instantiate(Dialog, Mouth.gameObject.transform.position, Quaternion.identity);
                        NewDialog.TextLocalizator.SetLocalizationKey(words);
                        NewDialog.Prnt = Mouth.gameObject.transform;
                        _speechTimer = _speechTimeout;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Unlike Mockery, this ignores distance and the speech timer; its bubble is drawn 1.3 times
    /// larger and restarts the timer.
    /// </summary>
    public void KillerMockery()
    {
        string words = SpeechControllerScript.KillerMockery();
		if (!IsDead && words != null && Mouth && !_isSleeping) {
			if (NewDialog != null) {
				Destroy (NewDialog.gameObject);
			}
            NewDialog = Instantiate(Dialog, Mouth.gameObject.transform.position, Quaternion.identity);
            NewDialog.TextLocalizator.SetLocalizationKey(words);
            NewDialog.Prnt = Mouth.gameObject.transform;
            NewDialog.transform.localScale *= 1.3f;
            _speechTimer = _speechTimeout;
        }
    }

    public void MonsterTaunt()
    {
        //If not close enough to player, don't create dialog
        if(LcTransform && _speechTimer <= 0f && Mouth){
		// Taunts only when the monster is ahead of the level controller by less than 5 units on
		// the x axis.
		if (_transform.position.x - LcTransform.position.x < 5) {
				if(transform.position.x > LcTransform.position.x){
			string words = SpeechControllerScript.MonsterTaunt ();
					if (!IsDead && words != null  && !_isSleeping) {
						if(NewDialog != null) {
							Destroy (NewDialog.gameObject);
						}
                        NewDialog = Instantiate(Dialog, Mouth.gameObject.transform.position, Quaternion.identity);
                        NewDialog.TextLocalizator.SetLocalizationKey(words);
                        NewDialog.Prnt = Mouth.gameObject.transform;
                        _speechTimer = _speechTimeout;
					}
				
			}
		}
	}
}
 
	/// <summary>
	/// The death sound is picked at random from the shared clip list whenever sounds are on.
	/// </summary>
	private void LastCry(){
		if (!GameData.Settings.IsSoundsTurnedOff)
		{
			_audioSource.PlayOneShot(SpeechControllerScript.OrkLastCriesStatic[Random.Range(0,SpeechControllerScript.OrkLastCriesStatic.Count)]);
		}
			if(LcTransform){
		// Random.Range(0, 10) == 1 gives the spoken line a 1 in 10 chance; this bubble does not
		// restart _speechTimer.
		if (Random.Range (0, 10) == 1 && _speechTimer <= 0f && Mouth) {
		string words = SpeechControllerScript.MonsterLastCry();

		if (!IsDead && words != null && !_isSleeping) {
			if(NewDialog != null) {
				Destroy (NewDialog.gameObject);
			}
                NewDialog = Instantiate(Dialog, Mouth.gameObject.transform.position, Quaternion.identity);
                NewDialog.TextLocalizator.SetLocalizationKey(words);
                NewDialog.Prnt = Mouth.gameObject.transform;
            }
		}
	}
}

    /// <summary>
    /// Unity visibility callbacks: coming on screen cancels the pending off-screen destruction and
    /// resets its timer.
    /// </summary>
    private void OnBecameVisible()
    {
        _toDestroy = false;
        _toDestroyTimer = 0f;
    }

    private void OnBecameInvisible()
    {
        _toDestroy = true;
    }

    /// <summary>
    /// Public versions of the visibility callbacks, so other code can start or cancel the
    /// off-screen countdown.
    /// </summary>
    public void BecameVisible()
    {
        _toDestroy = false;
        _toDestroyTimer = 0f;
    }

    public void BecameInvisible()
    {
        _toDestroy = true;
    }

    /// <summary>
    /// Works at most once; it swaps the sprite, flashes, plays particles and sound, and adds
    /// MageTransformationScript.
    /// </summary>
    public void TurnToSheep()
    {
        if (_isSheep || !SheepSprite)
        {
            return;
        }
		
		if (SheepSprite) {
			_spriteRenderer.sprite = SheepSprite;
		} else {
			return;
		}

		_flashAnim.Play ("Flash");
		WhiteBloodParticles.gameObject.SetActive (true);
		WhiteBloodParticles.Play ();
		if (!GameData.Settings.IsSoundsTurnedOff)
		{
			_audioSource.PlayOneShot(SheepSound);
		}

		_isSheep = true;
		gameObject.AddComponent<MageTransformationScript> ();
	}

    public void ToDestroy()
    {
		
		// Destroys at once when unseen; otherwise it waits for the off-screen countdown in
		// FixedUpdate.
		if(!_spriteRenderer.isVisible){
			Destroy (gameObject);
		}else{
        _toDestroy = true;
		}
    }

    /// <summary>
    /// Maps player character Ids to factories that add a death effect component to the monster;
    /// where blood matters, the blood-off setting falls back to DefaultDeathEffect.
    /// </summary>
    private readonly Dictionary<string, Func<Monster, DeathEffect>> _deathEffects = new Dictionary<string, Func<Monster, DeathEffect>> {
            { "santa_armor", monster => monster.gameObject.AddComponent<GiftDeathEffect>() },
            { "strawberry_armor", monster => GameData.Settings.IsBloodTurnedOff ? (DeathEffect) monster.gameObject.AddComponent<DefaultDeathEffect>() : monster.gameObject.AddComponent<BloodbathDeathEffect>() },
            { "gladiator_armor", monster => GameData.Settings.IsBloodTurnedOff ? (DeathEffect) monster.gameObject.AddComponent<DefaultDeathEffect>() : monster.gameObject.AddComponent<BloodbathDeathEffect>() },
            { "samurai_armor", monster => GameData.Settings.IsBloodTurnedOff ? (DeathEffect) monster.gameObject.AddComponent<DefaultDeathEffect>() : monster.gameObject.AddComponent<BloodbathDeathEffect>() },
            { "maniac", monster => GameData.Settings.IsBloodTurnedOff ? (DeathEffect) monster.gameObject.AddComponent<DefaultDeathEffect>() : monster.gameObject.AddComponent<BloodbathDeathEffect>() },
            { "hare_armor", monster => GameData.Settings.IsBloodTurnedOff ? (DeathEffect) monster.gameObject.AddComponent<DefaultDeathEffect>() : monster.gameObject.AddComponent<RabbitsDeathEffect>() },
            { "pac_armor", monster => monster.gameObject.AddComponent<PixelDeathEffect>() },
            { "chicken_armor", monster => monster.gameObject.AddComponent<BubbleDeathEffect>() },
            { "eagle_armor", monster => monster.gameObject.AddComponent<BubbleDeathEffect>() },
            { "red_dragon_armor", monster => monster.gameObject.AddComponent<AshesDeathEffect>() },
            { "sun_knight", monster => monster.gameObject.AddComponent<AshesDeathEffect>() },
            { "unicorn_armor", monster => monster.gameObject.AddComponent<RainbowDeathEffect>() },
            { "romantik_armor", monster => monster.gameObject.AddComponent<RainbowDeathEffect>() },
            { "prince_armor", monster => monster.gameObject.AddComponent<RainbowDeathEffect>() },
            { "bat_armor", monster => monster.gameObject.AddComponent<RainbowDeathEffect>() },
            { "iron_armor", monster => monster.gameObject.AddComponent<RainbowDeathEffect>() },
        };
}
