/*
 * Drives a TNT crate that arms when the player or certain other layers touch it: it stops,
 * flashes, and explodes after DetonateTimeout seconds through a coroutine. While armed it hops off
 * ground contacts, and a player dashing into it from the side knocks it away instead. Detonate
 * spawns the explosion, raises the static Destroyed event and removes the crate, and it is guarded
 * to run once. A crate that has been seen and has then left the camera is destroyed once it is
 * more than 25 units from LcTransform in x.
 */
using UnityEngine;
using System.Collections;
using System;
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;

public class TntScript : MonoBehaviour
{
    /// <summary>
    /// Because this event is static, a handler stays attached across all crates until its
    /// subscriber removes it.
    /// </summary>
    public static event Action<TntScript> Destroyed;

    private void OnDestroy()
    {
        CoroutinesHolder.Stop(ref _detonationCoroutinePointer);
    }

    public float VertForce;
    public float BumpVertForce;
    public float BumpHorizForce;
    public int Level;
    private Transform _transform;
    private AudioSource _audiosource;
    public AudioClip JumpSound;
    public AudioClip HitSound;
    private Rigidbody2D _rigidbody;
    private bool _isGrounded;
    private bool _isBlast;
    public Transform LcTransform;
    public Monster Kamikaze;
    public bool IsJumping = true;
    private bool _isVisible;
    private bool _toDestroy;
    public GameObject Flash;
    private Animator _animFlash;
    private bool _isDetonate;
    public float DetonateTimeout;
    private CharacterController _player;
    [SerializeField] private Explosion _explosion;

    void Start()
    {
        // LcTransform is overwritten with the level controller's transform, so a value set in the
        // inspector is not kept.
        LcTransform = LevelController.Instance.transform;
        _transform = transform;
        _audiosource = GetComponent<AudioSource>();
        if (GetComponent<Rigidbody2D>())
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }
        _animFlash = Flash.gameObject.GetComponent<Animator>();
        gameObject.AddComponent<Assets.Scripts.Enviroment.DayNightSpritesController>();
    }

    void Update()
    {
        // Removal needs _toDestroy (seen, then off screen) and a distance over 25 units in x.
        // Example: 30 units away removes the crate, while 20 keeps it.
        if (_toDestroy && LcTransform)
        {
            if (Mathf.Abs(LcTransform.position.x - _transform.position.x) > 25)
            {
                Destroy(gameObject);
            }
        }
    }
    void Trig()
    {
        // This guard arms the crate only once, so later contacts cannot restart the countdown.
        if (_isDetonate){ return; }
        _isDetonate = true;
        // Schedules Detonate after DetonateTimeout seconds and stores the coroutine in
        // _detonationCoroutinePointer, which OnDestroy hands to CoroutinesHolder.Stop.
        CoroutinesHolder.AfterSeconds(ref _detonationCoroutinePointer, DetonateTimeout, Detonate);
        if (_rigidbody != null)
        {
            _rigidbody.velocity *= 0;
        }
        if (Flash)
        {
            Flash.gameObject.SetActive(true);
            _animFlash.Play("TnTFlashing");
        }
    }

    private System.Collections.IEnumerator _detonationCoroutinePointer;
    void Grounded()
    {
        // The crate hops only when it is armed, allowed to jump and not inside the 0.1 s window;
        // _isGrounded blocks the repeated Stay contacts from firing a hop every physics step.
        if (_isDetonate && IsJumping && !_isGrounded)
        {
            // Zeroing the velocity first gives each hop the same lift from VertForce.
            _rigidbody.velocity *= 0;
            Jump();
            _isGrounded = true;
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.1f, () => _isGrounded = false);
        }
    }

    void Jump()
    {
        if (_rigidbody != null)
        {
            _rigidbody.AddForce(new Vector2(0, VertForce));
        }
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audiosource.PlayOneShot(JumpSound);
        }
    }
    void Bump()
    {
        if (_rigidbody == null)
        {
            return;
        }

        // Rotation is released so the torque below can spin the crate.
        _rigidbody.fixedAngle = false;
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audiosource.PlayOneShot(HitSound);
        }
        _rigidbody.velocity *= 0;
        _rigidbody.AddTorque(-400);
        _rigidbody.AddForce(new Vector2(BumpHorizForce, BumpVertForce));
        // Clearing IsJumping stops any further hops in Grounded once the crate has been knocked
        // away.
        IsJumping = false;
    }

    public void Detonate()
    {
        // This guard limits the explosion and the event to one call, even if a trigger and the
        // timed detonation both reach here.
        if (_isBlast) { return; }

        _isBlast = true;
        Instantiate(_explosion, _transform.position + new Vector3(1, 0, 0), Quaternion.identity);
        Destroyed.SafeInvoke(this);
        Destroy(gameObject);
    }
    void OnCollisionEnter2D(Collision2D Coll)
    {
        CollisionDetection(Coll);
    }

    void OnCollisionStay2D(Collision2D Coll)
    {
        CollisionDetection(Coll);
    }

    void CollisionDetection(Collision2D Coll)
    {
        foreach (ContactPoint2D contact in Coll.contacts)
        {
            // Any collision with an object named like the Kamikaze monster is ignored entirely;
            // the check compares names, not references.
            if (Kamikaze && Coll.gameObject.name == Kamikaze.name)
            {
                return;
            }

            // The player layer and layers 21 and 9 arm the crate; once it is armed, only a dashing
            // player hitting from the side has any effect.
            if (Coll.gameObject.layer == (int)Layer.Player || Coll.gameObject.layer == 21 || Coll.gameObject.layer == 9)
            {
                // The player's controller is cached on first contact so that later contacts can
                // read IsDashing.
                if (!_player && Coll.gameObject.layer == (int)Layer.Player)
                {
                    _player = Coll.gameObject.GetComponent<CharacterController>();
                }
                if (!_isDetonate)
                {
                    Trig();
                    // While arming, a purely horizontal normal with positive x against the player
                    // stops the player's movement and plays the hit sound.
                    if (contact.normal.x > 0 && contact.normal.y == 0 && Coll.gameObject.layer == (int)Layer.Player)
                    {
                        Coll.gameObject.GetComponent<CharacterController>().StopMovment();
                        if (!GameData.Settings.IsSoundsTurnedOff)
                        {
                            _audiosource.PlayOneShot(HitSound);
                        }
                    }
                    continue;
                }
                else if (_isDetonate && contact.normal.x > 0 && contact.normal.y == 0 && Coll.gameObject.layer == (int)Layer.Player && _player && _player.IsDashing)
                {
                    // Knocks the crate away and bumps the player back, and return ends processing
                    // of this collision.
                    Bump();
                    Coll.gameObject.GetComponent<CharacterController>().Bump();
                    return;
                }
                else
                {
                    continue;
                }

            }
            // Contacts on the TriggerInteraction layer end processing of the whole collision.
            if (Coll.gameObject.layer == (int)Consts.Layers.TriggerInteraction)
            {
                return;
            }
            if (Coll.gameObject.layer == 8)
            {

                // On layer 8 only a straight-up normal counts as ground and can lead to a hop.
                if (contact.normal.x == 0 && contact.normal.y > 0)
                {
                    Grounded();
                }
                continue;

            }
        }
    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        // A trigger on layer 15 or 27 explodes the crate at once, without the armed countdown.
        if (myTrigger.gameObject.layer == 15 || myTrigger.gameObject.layer == 27)
        {
            Detonate();
        }
    }


    void OnBecameVisible()
    {
        // _isVisible records only that the crate has been seen once, which OnBecameInvisible needs
        // before it marks the crate for removal.
        if (!_isVisible)
        {
            _isVisible = true;
        }
    }
    void OnBecameInvisible()
    {
        if (_isVisible)
        {
            _toDestroy = true;
        }
    }
}
