/*
 * Drives a sleeping orc that starts in the Sleeping animation and wakes when killed: it is thrown
 * upward, its collider becomes a trigger, its eyes change in two steps and it destroys itself a
 * few seconds later. Death comes from Damage draining hit points, from a sideways player
 * collision, or from a death trigger or TNT explosion, while the fall trigger instead awards
 * coins. FixedUpdate and Update only advance timers for pushing, speech cooldown, hit cooldown and
 * delayed removal. The speech methods create a dialog bubble at the Mouth, replacing any earlier
 * bubble.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;

public class SleepingIntroOrk : MonoBehaviour
{ 
    public float HitPoints = 1;
    public float VertForce;
    public float CurVertSpeed;
    public float VertSpeed;
    public float G;
    public float CurSpeed;
    public float JumpTime;
    public bool _jumping;
    public bool _pushing;
    /// <summary>
    /// Number of seconds a spoken line blocks the next one; it is copied into _speechTimer whenever
    /// Mockery, KillerMockery or MonsterTaunt speaks.
    /// </summary>
    private float _speechTimeout = 3;
    public float PushTime;
    public float CurPushTime;
    public float[] Series;
    public int SeriesPhase;
    public int Level;
    private Animator _anim;
    public bool isGrounded;
    public float BaseGravityScale;
    public bool Hover;
    public bool Drop;
    public float HoverTimeout;
    public float HoverTimer;
    public bool IsDead;
    public float DeathTimer;
    /// <summary>
    /// Set by a sideways player collision and cleared after 0.2 s in Update, so repeated contacts
    /// inside that window cannot run the hit sequence again.
    /// </summary>
    private bool _isHited;
    private int BloodNum;
    public CoinScript Coin;
    private float HitedTimer;
    private Transform _transform;
    public GameObject FatalityObj;
    public GameObject FaceObj;
    private bool isBlow;
    public float BlowTimer;
    public AudioClip JumpSound;
    private Rigidbody2D _rigidbody;
    public int Coins;
    public bool IsJumping = true;
    public bool IsBoss;
    public bool IsSpikedShield;
    public GameObject Flash;
    private Animator _flashAnim;
    public bool _isPressing;
    public float PressTimeout;
    public TntScript TnT;
    private bool _isDetonating;
    public float DetonateTimer;
    public float DetonateTimeout;
    public bool IsAxeWeapon;
    public bool IsClubWeapon;
    public GameObject AxeWeapon;
    private Animator _axeWeapAnim;
    public GameObject ClubWeapon;
    private Animator _clubWeapAnim;
    private BoxCollider2D _boxCollider;
    private AudioSource _audioSource;
    public DialogScript Dialog;
    public GameObject Mouth;
    public Transform LcTransform;
    public float HoverGravity;
    public float BaseGravity;
    /// <summary>
    /// Counts down in FixedUpdate while the orc is alive; a line can only be spoken once it is at
    /// or below zero, except in KillerMockery.
    /// </summary>
    private float _speechTimer;
    public ParticleSystem WhiteBloodParticles;
    public ParticleSystem RedBloodParticles;
    public bool _isVisible;
    /// <summary>
    /// Once this is set, FixedUpdate destroys the orc after more than 4 seconds of accumulated
    /// time.
    /// </summary>
    public bool _toDestroy;
    public float _toDestroyTimer;
    private bool _isCombat;
    public Vector2 CombatSpeed;
    private DialogScript NewDialog;
    public GameObject ClosedEyes;
    public GameObject WhideEyes;
    public GameObject SleepingParticles;
    public AudioClip Scream;
    void Start()
    {
        _transform = transform;
        _anim = GetComponent<Animator>();
        // The orc is in the Sleeping state from the first frame; waking later changes only the eye
        // and particle objects, not this animation.
        _anim.Play("Sleeping");
        _rigidbody = GetComponent<Rigidbody2D>();
        BaseGravity = _rigidbody.gravityScale;
        // The centre of mass is set in local space, 0.66 units above the pivot, which changes how
        // forces and torque turn the body.
        _rigidbody.centerOfMass = new Vector2(0, 0.66f);
        _flashAnim = Flash.GetComponent<Animator>();
        _boxCollider = GetComponent<BoxCollider2D>();
        _audioSource = GetComponent<AudioSource>();
        if (AxeWeapon)
        {
            _axeWeapAnim = AxeWeapon.GetComponent<Animator>();
        }
        if (ClubWeapon)
        {
            _clubWeapAnim = ClubWeapon.GetComponent<Animator>();
        }
        // With blood turned off, the white particle object is switched on so Damage and Death can
        // play it in place of spawned blood.
        if (GameController.IsNoBlood)
        {
            WhiteBloodParticles.gameObject.SetActive(true);
        }
    }

    void FixedUpdate()
    {
        if (_toDestroy)
        {
            // Time.deltaTime in FixedUpdate returns the fixed step, so this counts simulated
            // seconds.
            _toDestroyTimer += Time.deltaTime;
            if (_toDestroyTimer > 4)
            {
                Destroy(gameObject);
            }
        }

        if (!IsDead)
        {
            if (_pushing)
            {
                CurPushTime += Time.deltaTime;
                // Pushing ends once PushTime seconds have built up; the counter goes back to 0 for
                // the next push and the animator flag is cleared.
                if (CurPushTime >= PushTime)
                {
                    _pushing = false;
                    CurPushTime = 0;
                    _anim.SetBool("Pushing", false);
                }
            }
            if (_speechTimer > 0)
            {
                _speechTimer -= Time.deltaTime;
            }
        }
    }



    void Update()
    {
        if (_isHited)
        {
            HitedTimer += Time.deltaTime;
            if (HitedTimer > 0.2f)
            {
                _isHited = false;
                HitedTimer = 0f;
            }
        }
    }


    private void OpenEyes()
    {
        ClosedEyes.gameObject.SetActive(false);
        SleepingParticles.gameObject.SetActive(false);
        // The wide eyes appear 0.7 s after the closed eyes vanish. Invoke looks the method up by
        // name, so this string has to match WhideOpeneyes exactly.
        Invoke("WhideOpeneyes", 0.7f);
    }
    private void WhideOpeneyes()
    {
        WhideEyes.gameObject.SetActive(true);
        // Removal comes 3 s after the wide eyes, so about 3.7 s after Death.
        Destroy(gameObject, 3);
        
        if(!GameData.Settings.IsSoundsTurnedOff){
            _audioSource.PlayOneShot(Scream);
        }
    }

    public void Destr()
    {
        Destroy(gameObject);
    }

    public void FrontHit()
    {
        // Setting IsDead here makes later Death and FallDeath calls do nothing, so this path skips
        // the throw, blood and wake-up.
        IsDead = true;
        _anim.SetBool("Death1", true);
        _anim.SetBool("Pushing", false);
    }

    public void Death()
    {
        // The IsDead guard makes Death run only once; hits or triggers after that are ignored.
        if (!IsDead)
        {
            OpenEyes();
            _rigidbody.AddForce(new Vector2(0, 700));
            WhiteBloodParticles.Play();
            // A trigger collider no longer collides physically, so the launched body can fall
            // through the ground.
            _boxCollider.isTrigger = true;
            IsDead = true;
        }
    }

    public void FallDeath()
    {
        if (!IsDead)
        {
            // Coins spawn only while a player character exists, but the coin display is shown in
            // either case.
            if (GameController.PlayerCharacter)
            {
                CoinPullScript.Instance.SmallCoinSpawn(Coins, _transform.position);
            }
            GameController.Instance.UIController.ShowCoins();
            IsDead = true;
            WhiteBloodParticles.Play();
        }
    }

    public void Damage(float _damage)
    {
        _flashAnim.Play("Flash");
        CameraScript.Shake();
        // Hit points can drop below zero, and any value at or below 0 kills. Example: 1 HP and a
        // 1.5 hit leaves -0.5, so Death is called.
        HitPoints -= _damage;

        if (!GameController.IsNoBlood)
        {
            // Integer Random.Range excludes the upper bound, so 3 to 6 is picked and doubled,
            // giving 6 to 12 blood spawns.
            BloodNum = Random.Range(3, 7);
            BloodManagerScript.BloodSpawn(BloodNum * 2, _transform.position);
        }
        else
        {
            WhiteBloodParticles.Play();
        }
        if (HitPoints <= 0)
        {
            Death();
        }
    }

    void OnCollisionEnter2D(Collision2D Coll)
    {
        if (!IsDead)
        {
            foreach (ContactPoint2D contact in Coll.contacts)
            {
                // A purely horizontal normal with positive x against the player, outside the hit
                // cooldown, makes the player attack and bump back while the orc dies.
                if (contact.normal.x > 0 && contact.normal.y == 0 && Coll.gameObject.layer == (int)Layer.Player && !_isHited)
                {
                    GameController.PlayerCharacter.Attack(null);
                    _isHited = true;
                    _flashAnim.Play("Flash");
                    CameraScript.Shake();
                    GameController.PlayerCharacter.Bump();
                    Death();
                    // continue skips the ground test for this contact but still checks the
                    // remaining contacts.
                    continue;
                }
                // Ground counts only for a straight-up normal and only while JumpTime is above
                // 0.2.
                if (contact.normal.x == 0 && contact.normal.y > 0 && JumpTime > 0.2f)
                {
                    isGrounded = true;
                }
            }
        }
    }

    void OnCollisionStay2D(Collision2D Coll)
    {
        // Unlike OnCollisionEnter2D, any normal with a positive y counts here, so sloped contacts
        // also ground the orc, and this runs even after death.
        if (JumpTime > 0.2f)
        {
            foreach (ContactPoint2D contact in Coll.contacts)
            {
                if (contact.normal.y > 0)
                {
                    isGrounded = true;
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        // Triggers are matched by object name or tag, so renaming those objects or tags changes
        // what kills the orc.
        if (myTrigger.gameObject.name == "DeathTrigger" || myTrigger.gameObject.tag == "TntExplosion")
        {
            Death();
        }
        if (myTrigger.gameObject.name == "FallTrigger")
        {
            FallDeath();
        }
    }
    public void Mockery()
    {
        if (_speechTimer <= 0 && Mouth)
        {
            // The orc must be less than 6 units ahead of LcTransform and less than 2 units behind
            // it in x. Example: an offset of 4 speaks, while 7 or -3 stays quiet.
            if (_transform.position.x - LcTransform.position.x < 6)
            {
                if (transform.position.x - LcTransform.position.x > -2)
                {
                    string _textContent = SpeechControllerScript.MonsterMockery();
                    if (!IsDead && _textContent != null)
                    {
                        if (NewDialog)
                        {
                            // Only one bubble exists at a time: the previous bubble is destroyed
                            // before the new one is created.
                            Destroy(NewDialog.gameObject);
                        }
                        NewDialog = Instantiate(Dialog, Mouth.gameObject.transform.position, Quaternion.identity);
                        NewDialog.TextLocalizator.SetLocalizationKey(_textContent);
                        NewDialog.Prnt = Mouth.gameObject.transform;
                        _speechTimer = _speechTimeout;
                    }
                }
            }
        }
    }
    public void KillerMockery()
    {
        // Unlike Mockery, this has no distance or cooldown check, so it can replace any current
        // bubble; the new bubble is also scaled up 1.3 times.
        string _textContent = SpeechControllerScript.KillerMockery();
        if (!IsDead && _textContent != null && Mouth)
        {
            if (NewDialog)
            {
                Destroy(NewDialog.gameObject);
            }
            NewDialog = Instantiate(Dialog, Mouth.gameObject.transform.position, Quaternion.identity);
            NewDialog.TextLocalizator.SetLocalizationKey(_textContent);
            NewDialog.Prnt = Mouth.gameObject.transform;
            NewDialog.transform.localScale *= 1.3f;
            _speechTimer = _speechTimeout;
        }
    }
    public void MonsterTaunt()
    {
        if (LcTransform && _speechTimer <= 0 && Mouth)
        {
            if (_transform.position.x - LcTransform.position.x < 5)
            {
                // Together with the check above, the orc must be ahead of LcTransform by more than
                // 0 and less than 5 units. Example: 3 speaks, while 0 or 6 does not.
                if (transform.position.x > LcTransform.position.x)
                {
                    string _textContent = SpeechControllerScript.MonsterTaunt();
                    if (!IsDead && _textContent != null)
                    {
                        if (NewDialog)
                        {
                            Destroy(NewDialog.gameObject);
                        }
                        NewDialog = Instantiate(Dialog, Mouth.gameObject.transform.position, Quaternion.identity);
                        NewDialog.TextLocalizator.SetLocalizationKey(_textContent);
                        NewDialog.Prnt = Mouth.gameObject.transform;
                        _speechTimer = _speechTimeout;
                    }
                }
            }
        }
    }
    private void LastCry()
    {
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            // Integer Random.Range excludes Count, so every clip index from 0 to Count-1 can be
            // picked.
            _audioSource.PlayOneShot(SpeechControllerScript.OrkLastCriesStatic[Random.Range(0, SpeechControllerScript.OrkLastCriesStatic.Count)]);
        }

        // Random.Range(0, 10) == 1 gives a 1 in 10 chance of a spoken line on top of the sound.
        // This path leaves _speechTimer unchanged, so it starts no cooldown.
        if (LcTransform && Random.Range(0, 10) == 1 && _speechTimer <= 0 && Mouth)
        {
            string _textContent = SpeechControllerScript.MonsterLastCry();
            if (!IsDead && _textContent != null)
            {
                if (NewDialog)
                {
                    Destroy(NewDialog.gameObject);
                }
                NewDialog = Instantiate(Dialog, Mouth.gameObject.transform.position, Quaternion.identity);
                NewDialog.TextLocalizator.SetLocalizationKey(_textContent);
                NewDialog.Prnt = Mouth.gameObject.transform;
            }
        }
    }
}
