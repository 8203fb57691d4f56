/*
 * A hopping companion that waits idle until its owner dashes, then lands, pauses, jumps and climbs
 * walls it touches. Collision callbacks set the ground and wall states, and Update turns those
 * states into velocity. Straying beyond _maxDistance or entering a layer-26 trigger makes it
 * teleport above the owner and stop until the next dash. Each attack deals the scroll's damage
 * raised by a bonus that grows with every kill up to a cap, and the creature grows in size along
 * with it. Initialize must supply the owner before any dash, because Update reads it.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using UnityEngine;

public class SoulEater : MonoBehaviour
{
    public Scroll Scroll;

    private CharacterController _owner;
    private Transform _transform;
    private Rigidbody2D _rigidBody;

    //parameters
    [SerializeField]
    private float _lifeTime;
    [SerializeField]
    private float _lifeTimer;
    [SerializeField]
    private Vector2 _jumpForce;
    [SerializeField]
    private float _horizontalSpeed;
    [SerializeField]
    private float _pushTime;
    //parameters

    private AudioSource _audioSource;
    private Animator _animator;

    //states
    private bool _grounded;
    private bool _jumping;
    private bool _wallClimbing;
    //states

    //dragon jump
    private float _damageMultiplier;
    [SerializeField]
    private float _damageMultiplierPerKill;
    [SerializeField]
    private float _maxMultiplier;

    [SerializeField]
    private GameObject _dragonPortal;

    /// <summary>
    /// Unit axes used to rebuild the velocity one component at a time.
    /// </summary>
    private Vector2 _v2x = new Vector2(1.0f, 0.0f);
    private Vector2 _v2y = new Vector2(0.0f, 1.0f);

    /// <summary>
    /// The companion starts idle; only its owner's dash sets this flag to false.
    /// </summary>
    private bool _stopped = true;
    private bool _isTeleportation;
    /// <summary>
    /// A single handle shared by the delayed calls in Fall and Teleportation, passed by ref to
    /// CoroutinesHolder.
    /// </summary>
    private IEnumerator _coroutinePointer1;
    //dragon jump

    [SerializeField]
    private AudioClip _hitSound;
    [SerializeField]
    private float _maxDistance;

    void Start()
    {
        _transform = transform;
        _rigidBody = GetComponent<Rigidbody2D>();

        _audioSource = GetComponent<AudioSource>();
        _animator = GetComponent<Animator>();
    }

    public void Initialize(CharacterController owner)
    {
        _owner = owner;
        // Subscribes to a static event; OnDestroy removes the handler.
        CharacterController.Dashed += CharacterControllerOnDashed;
    }

    private void CharacterControllerOnDashed(CharacterController characterController)
    {
        if (characterController == _owner && _owner != null)
        {
            _stopped = false;
        }
    }

    void Update()
    {
        if (_stopped)
        {
            return;
        }

        // Measured in 3D, including z. Fall ignores repeat calls while a teleport is pending, so
        // this can fire every frame without stacking teleports.
        if ((_transform.position - _owner.CachedTransform.position).magnitude > _maxDistance)
        {
            Fall();
        }

        // Climbing wins over jumping. It keeps the horizontal velocity and sets the vertical speed
        // to _horizontalSpeed, while a jump keeps gravity's vertical speed and forces a constant
        // horizontal speed.
        if (_wallClimbing)
        {
            _rigidBody.velocity = _v2x*_rigidBody.velocity.x + _horizontalSpeed*_v2y;
        } else if (_jumping)
        {
            _rigidBody.velocity = _v2x*_horizontalSpeed + _rigidBody.velocity.y*_v2y;
        }
    }

    void OnCollisionEnter2D(Collision2D Coll)
    {
        CollisionDetection(Coll);
    }

    void OnCollisionStay2D(Collision2D Coll)
    {
        CollisionDetection(Coll);
    }

    /// <summary>
    /// Runs on both enter and stay events. A layer-8 contact with a normal of exactly zero x and
    /// positive y counts as a floor landing, and only once per hop because of _grounded. Any
    /// layer-8 contact whose normal points left counts as a wall.
    /// </summary>
    void CollisionDetection(Collision2D Coll)
    {
        foreach (ContactPoint2D myContactPoint in Coll.contacts)
        {
            //ground
            if (Coll.gameObject.layer == 8 && !_grounded)
            {
                if (myContactPoint.normal.x == 0)
                {
                    if (myContactPoint.normal.y > 0)
                    {
                        Grounded();
                    }
                }
            }

            //walls
            if (myContactPoint.normal.x < 0)
            {
                if (Coll.gameObject.layer == 8)
                {
                    _wallClimbing = true;
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D Coll)
    {
        // Leaving any layer-8 collider clears climbing, even if it was the floor.
        if (Coll.gameObject.layer == 8)
        {
            _wallClimbing = false;
        }
    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        //край локации
        if (myTrigger.gameObject.layer == 26)
        {
            Fall();
        }
    }

    /// <summary>
    /// Zeroes the velocity, plays Push, and schedules the next jump after _pushTime.
    /// </summary>
    private void Grounded()
    {
        _grounded = true;
        _jumping = false;

        _rigidBody.velocity *= 0;

        _animator.Play("Push");
        CoroutinesHolder.Instance.AfterSeconds(_pushTime, Jump);
    }

    private void Jump()
    {
        _animator.Play("Idle");
        _rigidBody.AddForce(_jumpForce);
        _jumping = true;

        // _grounded stays true for 0.4 s after liftoff, so the floor contact still reported by
        // stay events does not retrigger Grounded at once.
        CoroutinesHolder.Instance.AfterSeconds(0.4f, () => { _grounded = false; });
    }

    private void Fall()
    {
        if (_isTeleportation)
        {
            return;
        }
        _isTeleportation = true;
        CoroutinesHolder.AfterSeconds(ref _coroutinePointer1, 0.5f, () => { Teleportation(); });
    }

    private void Teleportation()
    {
        // The target keeps the owner's x and y and this object's own z, raised by 3. For example,
        // owner (5, 2, 0) and own z -1 give target (5, 5, -1), with the portal at (5, 6, -1).
        var targetPos = _owner.CachedTransform.position.x*new Vector3(1, 0, 0) + _owner.CachedTransform.position.y*new Vector3(0, 1, 0) + _transform.position.z*new Vector3(0, 0, 1) + new Vector3(0, 3, 0);
        Instantiate(_dragonPortal, targetPos + new Vector3(0, 1, 0), Quaternion.identity);
        CoroutinesHolder.AfterSeconds(ref _coroutinePointer1, 0.3f, () => 
        { 
            _transform.position = targetPos;
            _rigidBody.velocity *= 0;
            _isTeleportation = false;
            // After teleporting it stays idle until the owner dashes again.
            Stop();
        });
    }

    private void Stop()
    {
        _stopped = true;
        _rigidBody.velocity *= 0;
    }

    public void Attack(Monster monster)
    {
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_hitSound);
        }

        // A null or already dead monster takes no damage, but the sound and camera shake still
        // happen.
        if (monster != null && !monster.IsDead)
        {
            if (Scroll != null)
            {
                // For example, scroll damage 10 and a bonus of 0.3 deal 13. Scroll.Owner must
                // already be set.
                monster.ReceiveDamage(Scroll.Owner.gameObject, Assets.Scripts.Player.Weapons.WeaponType.None, Scroll.Damage * (1 + _damageMultiplier));
            }

            if (monster.IsDead)
            {
                Kill();
            }
        }

        CameraScript.Shake();
    }

    private void Kill()
    {
        if (Scroll != null)
        {
            Scroll.Kill();
        }

        // The check comes before the increase, so the bonus can exceed the cap once. For example,
        // with 0.2 per kill and a cap of 0.5 the bonus goes 0, 0.2, 0.4, 0.6. The scale compounds
        // by 1.2 at each step.
        if (_damageMultiplier < _maxMultiplier)
        {
            _transform.localScale *= 1 + _damageMultiplierPerKill;
            _damageMultiplier += _damageMultiplierPerKill;
            _lifeTimer = 0;
        }
    }

    void OnDestroy()
    {
        CharacterController.Dashed -= CharacterControllerOnDashed;
    }
}
