/*
 * Runs a bouncing character through a timed jump cycle in FixedUpdate. After a push pause she
 * jumps; once she is falling and more than 0.3 s into the jump, she hovers on one tenth gravity
 * for HoverTimeout. She then drops at full gravity until a collision grounds her, and the push
 * pause starts again. Jump forces cycle through Series. Contacts with the player layer send
 * Attack, Bump or AboveHit messages, with a 0.2 s hit cooldown kept in Update. Face objects are
 * swapped by a chain of Invoke calls that keeps picking random expressions until the game starts.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Services;

public class GirlScript : MonoBehaviour
{

    public float VertForce;
    public float CurVertSpeed;
    public float VertSpeed;
    public float G;

    public GameController GameController;

    public float CurSpeed;

    public float JumpTime;

    public bool _jumping;

    public float _x;
    public float _y;

    public bool _pushing;

    public float PushTime;
    public float CurPushTime;

    public float HitPoints = 1;

    /// <summary>
    /// Jump forces used in turn. SeriesPhase is the index of the next one and wraps to 0.
    /// </summary>
    public float[] Series;
    public int SeriesPhase = 0;

    public int Level;

    private Animator _anim;

    public bool isGrounded = false;

    public float BaseGravityScale;

    /// <summary>
    /// While false, FixedUpdate runs none of the jump cycle.
    /// </summary>
    public bool IsJumping = true;

    public bool Hover;
    public bool Drop;

    /// <summary>
    /// Seconds spent hovering before the drop, and the running count.
    /// </summary>
    public float HoverTimeout;
    public float HoverTimer;

    private bool _isHited;
    private float HitedTimer;

    private Transform _transform;

    private bool isBlow;

    public float BlowTimer;

    public AudioClip JumpSound;

    private Rigidbody2D _rigidbody;

    public int Coins;

    public GameObject Flash;
    private Animator _flashAnim;

    /// <summary>
    /// Set when the player lands on her from above. It is cleared once her vertical velocity is
    /// exactly zero, which also marks her grounded.
    /// </summary>
    public bool _isPressing;
    public float PressTimeout;

    public DialogScript Dialog;
    /// <summary>
    /// Toggled on hovers so that a crying girl shows the save dialog on every second hover.
    /// </summary>
    private bool _isDialogReady;
    public GameObject Mouth;

    [SerializeField]
    private bool _isCrying;
    [SerializeField]
    private bool _isSaved;

    [SerializeField]
    private ParticleSystem _heartsParticles;

    [SerializeField]
    private GameObject _sadFace;
    [SerializeField]
    private GameObject _happyFace;
    [SerializeField]
    private GameObject _roundFace;
    [SerializeField]
    private GameObject _inloveFace;
    [SerializeField]
    private GameObject _wideEyesFace;

    public ParticleSystem WhiteParticles;

    /// <summary>
    /// Flash must be assigned, since its Animator is fetched unconditionally. A saved girl starts
    /// on the round face, which RandomFace immediately replaces. A crying one shows the sad face if
    /// it is set; otherwise the round face is shown.
    /// </summary>
    void Start()
    {
        _transform = transform;
        _anim = GetComponent<Animator>();
        _rigidbody = GetComponent<Rigidbody2D>();

        _flashAnim = Flash.GetComponent<Animator>();

        if (_isSaved)
        {
            _roundFace.gameObject.SetActive(true);
            RandomFace();
        } else if (_isCrying && _sadFace != null)
        {
            SadFace();
        } else if(_roundFace != null)
        {
            _roundFace.gameObject.SetActive(true);
        }
    }

    void FixedUpdate()
    {
        if (IsJumping)
        {
            // The push pause counts up each physics step, where Time.deltaTime is the fixed step,
            // and triggers the next jump once it reaches PushTime.
            if (_pushing)
            {
                CurPushTime += Time.deltaTime;

                if (CurPushTime >= PushTime)
                {
                    _pushing = false;
                    CurPushTime = 0f;

                    Jump();
                }
            }

            if (_isPressing)
            {
                // An exact zero vertical velocity is taken as having settled after being pressed
                // down.
                if (_rigidbody.velocity.y == 0)
                {
                    _isPressing = false;
                    isGrounded = true;
                }
            }

            if (_jumping)
            {
                 JumpTime += Time.deltaTime;

                if (!Drop && !Hover)
                {
                    // Hover starts only after the jump has lasted over 0.3 s and the body is
                    // falling. It happens only once per jump, since Hover or Drop then blocks it.
                    if (_rigidbody.velocity.y < 0 && JumpTime > 0.3f)
                    {
                        _isPressing = false;

                        Hover = true;

                        // Cutting gravity to a tenth slows the fall, and the later multiply by 10
                        // restores the original scale.
                        _rigidbody.gravityScale *= 0.1f;

                        // Dialog trace: on the first hover _isDialogReady is false, so it is set.
                        // On the second, a crying girl spawns the dialog at her mouth and clears
                        // the flag. The dialog therefore appears every other hover, while a girl
                        // who is not crying just keeps the flag set.
                        if (_isDialogReady && _isCrying)
                        {
                            if (Dialog != null && Mouth != null)
                            {
                                var dialog = Instantiate(Dialog, Mouth.gameObject.transform.position, Quaternion.identity);
                                dialog.TextLocalizator.SetLocalizationKey("Save Princess");
                                dialog.Prnt = Mouth.transform;
                                _isDialogReady = false;
                            }
                        } else
                        {
                            _isDialogReady = true;
                        }

                        // A saved girl emits one heart per hover while the game has not started.
                        if(_heartsParticles != null && _isSaved && !GameController.isGameStarted)
                        {
                            _heartsParticles.Emit(1);
                        }
                    }
                }


                if (Hover)
                {
                    HoverTimer += Time.deltaTime;

                    if (HoverTimer >= HoverTimeout)
                    {
                        Hover = false;
                        Drop = true;
                        _rigidbody.gravityScale *= 10f;
                        HoverTimer = 0f;
                    }
                }

                // Grounding is only acted on while a jump is under way. It resets the jump timer
                // and starts the next push pause.
                if (isGrounded)
                {
                    JumpTime = 0f;
                    _jumping = false;
                    _pushing = true;
                    Drop = false;
                }
            }
        }
    }

    void Update()
    {
        // Hit cooldown: _isHited blocks another Attack message for just over 0.2 s.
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

    void Jump()
    {
        // Example: with Series {300, 500}, successive jumps use 300, 500, 300 and so on as
        // VertForce. With an empty Series the last VertForce is reused.
        if (Series.Length > 0)
        {
            VertForce = Series[SeriesPhase];

            if (SeriesPhase < Series.Length - 1)
                SeriesPhase++;
            else if (SeriesPhase == Series.Length - 1)
                SeriesPhase = 0;
        }

        Drop = false;

        _jumping = true;

        // isGrounded is cleared before the force, otherwise the grounding check later in the same
        // FixedUpdate would end the new jump at once.
        isGrounded = false;

        _rigidbody.AddForce(new Vector2(0, VertForce));

        // Sound plays only when sounds are on, and it needs an AudioSource on the same object.
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            GetComponent<AudioSource>().PlayOneShot(JumpSound);
        }
    }

    public void Destr()
    {
        Destroy(gameObject);
    }

    public void RandomFace()
    {
        // Integer Range excludes the upper bound, so rnd is 0 or 1, picking the happy or in-love
        // face with equal odds.
        var rnd = UnityEngine.Random.Range(0, 2);

        switch (rnd)
        {
            case 0:
                HappyFace();
                return;

            case 1:
                InloveFace();
                return;
        }
    }

    /// <summary>
    /// Each face method activates its own face object and hides the others, skipping any that are
    /// unassigned.
    /// </summary>
    void SadFace()
    {
        if(_sadFace != null)
        {
            _sadFace.gameObject.SetActive(true);
        }

        if (_happyFace != null)
        {
            _happyFace.gameObject.SetActive(false);
        }

        if (_roundFace != null)
        {
            _roundFace.gameObject.SetActive(false);
        }

        if (_inloveFace != null)
        {
            _inloveFace.gameObject.SetActive(false);
        }

        if (_wideEyesFace != null)
        {
            _wideEyesFace.gameObject.SetActive(false);
        }
    }

    public void HappyFace()
    {
        if (_sadFace != null)
        {
            _sadFace.gameObject.SetActive(false);
        }

        if (_happyFace != null)
        {
            _happyFace.gameObject.SetActive(true);
        }

        if (_roundFace != null)
        {
            _roundFace.gameObject.SetActive(false);
        }

        if (_inloveFace != null)
        {
            _inloveFace.gameObject.SetActive(false);
        }

        if (_wideEyesFace != null)
        {
            _wideEyesFace.gameObject.SetActive(false);
        }

        // The happy face reverts to the round face after 4 s.
        Invoke("RoundFace", 4);
    }

    void RoundFace()
    {
        if (_sadFace != null)
        {
            _sadFace.gameObject.SetActive(false);
        }

        if (_happyFace != null)
        {
            _happyFace.gameObject.SetActive(false);
        }

        if (_roundFace != null)
        {
            _roundFace.gameObject.SetActive(true);
        }

        if (_inloveFace != null)
        {
            _inloveFace.gameObject.SetActive(false);
        }

        if (_wideEyesFace != null)
        {
            _wideEyesFace.gameObject.SetActive(false);
        }

        // The round face schedules another random face in 3 s only before the game starts, so the
        // Happy/Inlove, Round, Random loop stops once it has started.
        if (!GameController.isGameStarted)
        {
            Invoke("RandomFace", 3f);
        }
    }

    void InloveFace()
    {
        if (_sadFace != null)
        {
            _sadFace.gameObject.SetActive(false);
        }

        if (_happyFace != null)
        {
            _happyFace.gameObject.SetActive(false);
        }

        if (_roundFace != null)
        {
            _roundFace.gameObject.SetActive(false);
        }

        if (_inloveFace != null)
        {
            _inloveFace.gameObject.SetActive(true);
        }

        if (_wideEyesFace != null)
        {
            _wideEyesFace.gameObject.SetActive(false);
        }

        // The in-love face lasts only 1.3 s before reverting.
        Invoke("RoundFace", 1.3f);
    }

    void WideEyesFace()
    {
        if (_sadFace != null)
        {
            _sadFace.gameObject.SetActive(false);
        }

        if (_happyFace != null)
        {
            _happyFace.gameObject.SetActive(false);
        }

        if (_roundFace != null)
        {
            _roundFace.gameObject.SetActive(false);
        }

        if (_inloveFace != null)
        {
            _inloveFace.gameObject.SetActive(false);
        }

        if (_wideEyesFace != null)
        {
            _wideEyesFace.gameObject.SetActive(true);
        }

        Invoke("RoundFace", 4);
    }

    void OnCollisionEnter2D(Collision2D Coll)
    {
        // Each contact is classified by its normal. A normal pointing along +x with zero y from
        // the player layer is a side hit; an exactly vertical upward normal is a landing.
        foreach (ContactPoint2D contact in Coll.contacts)
        {
            if (contact.normal.x > 0)
            {
                if (contact.normal.y == 0)
                {
                    if (Coll.gameObject.layer == (int)Layer.Player)
                    {
                        // The first side hit sends Attack to the player and starts the cooldown,
                        // and while HitPoints is above zero Bump is sent too.
                        if (!_isHited)
                        {
                            Coll.gameObject.SendMessage("Attack");
                            _isHited = true;

                            if (HitPoints <= 0)
                            {
                            }
                            else
                            {
                                Coll.gameObject.SendMessage("Bump");
                            }
                        }
                        else if (!_isHited)
                        {
                            Coll.gameObject.SendMessage("FrontHit");
                        }
                    }
                }
            }

            if (contact.normal.x == 0)
            {
                if (contact.normal.y > 0)
                {
                    // A player contact from above presses her down with a -600 vertical force and
                    // tells the player through AboveHit, once per press.
                    if (Coll.gameObject.layer == (int)Layer.Player && !_isPressing)
                    {
                        _isPressing = true;

                        _rigidbody.AddForce(new Vector2(0, -600));

                        Coll.gameObject.SendMessage("AboveHit");
                    }

                    // Landings only count after 0.2 s of jump, so the take-off contact does not
                    // ground her again.
                    if (JumpTime > 0.2f && !isGrounded)
                    {
                        Grounded();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the push pose, while the jump cycle itself is advanced by FixedUpdate on its next
    /// step.
    /// </summary>
    void Grounded()
    {
        isGrounded = true;

        _anim.Play("Pushing");
    }

    /// <summary>
    /// HappyFace also schedules the return to the round face, and from there the random-face loop
    /// continues while the game has not started.
    /// </summary>
    public void Saved()
    {
        HappyFace();

        _isSaved = true;

        if (_heartsParticles != null)
        {
            _heartsParticles.Emit(1);
        }
    }

    /// <summary>
    /// Unlike the face methods, this expects every face object to be assigned. The sprite and faces
    /// are hidden at once, but the object is destroyed after 1 s, leaving time for the flash and
    /// particles.
    /// </summary>
    public void TeleportHome()
    {
        _flashAnim.Play("Flash");

        WhiteParticles.Play();

        GetComponent<SpriteRenderer>().enabled = false;

        _sadFace.gameObject.SetActive(false);
        _happyFace.gameObject.SetActive(false);
        _roundFace.gameObject.SetActive(false);
        _inloveFace.gameObject.SetActive(false);
        _wideEyesFace.gameObject.SetActive(false);

        Destroy(gameObject, 1);
    }

    void OnCollisionStay2D(Collision2D Coll)
    {
        // While contact stays after 0.2 s of jump, any upward-normal contact marks her grounded
        // without playing the push animation.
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
}
