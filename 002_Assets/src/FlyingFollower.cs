/*
 * Base behaviour for a companion that trails its owner, or the follower ahead of it in the owner's
 * list, and fires projectiles. Each frame Update eases horizontal and vertical speed toward values
 * that grow with the gap to the target, then moves the transform directly. A repeating timer
 * started in Start fires a projectile on a tick only after the owner has dashed. A non-lethal
 * Attack can trigger a timed burst of ultimate shots.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using UnityEngine;

public abstract class FlyingFollower : MonoBehaviour
{
    protected CharacterController _owner;
    public Transform Transform;
    private Transform _targetTransform;

    protected Vector3 _vector3x = new Vector3(1, 0, 0);
    protected Vector3 _vector3y = new Vector3(0, 1, 0);
    protected Vector3 _vector3z = new Vector3(0, 0, 1);

    protected Vector3 _curPos;
    protected Vector3 _target;

    private Scroll _scroll;

    /// <summary>
    /// True blocks periodic shots; a dash by the owner or Ultimate clears it, and each periodic
    /// shot sets it again, so at most one periodic shot follows each dash.
    /// </summary>
    private bool _stopped = true;

    private float _distDelta;

    [SerializeField] private Vector3 _targetOffset;

    [SerializeField] private Vector3 _chainOffset;

    private float _accelTime;
    [SerializeField] private float _followSpeed;
    [SerializeField] private float _vertSpeed;
    private float _curVertDist;
    [SerializeField] private float _hightDelta;

    [SerializeField] private float _acceleration;
    protected float _curSpeed;
    private float _targetSpeed;

    protected float _curVertSpeed;
    private float _targetVertSpeed;


    private float _newX;
    private float _newY;

    [SerializeField] private FollowerProjectile _projectilePref;
    [SerializeField] protected float _shotCooldown;

    [SerializeField] private float _ultimateCooldown;

    protected float _curUltimateTimer;

    [SerializeField] private int _ultimateShotsNum;
    [SerializeField] private float _ultimateShotCooldown;

    protected AudioSource _audioSource;
    [SerializeField] protected AudioClip _shotSound;
    [SerializeField] protected AudioClip _hitSound;

    [SerializeField] private float _maxSpeed;

    protected IEnumerator _coroutinePointer;

    private int _followerIndex;

    public bool IsUnstable;


    protected virtual void Start()
    {
        Transform = transform;
        CoroutinesHolder.AfterSeconds(ref _coroutinePointer, _shotCooldown, delegate { Shot(true, false); });
        _audioSource = GetComponent<AudioSource>();
    }

    public virtual void Initialize(CharacterController owner, Scroll scroll, int followerIndex)
    {
        _owner = owner;
        _scroll = scroll;
        _followerIndex = followerIndex;
        // Index 1 follows the owner and any higher index follows the previous list entry, e.g.
        // index 3 follows FlyingFollowers[1].
        if (followerIndex > 1)
        {
            _targetTransform = owner.FlyingFollowers[followerIndex - 2].Transform;
        }
        else
        {
            _targetTransform = owner.CachedTransform;
        }

        CharacterController.Dashed += CharacterControllerOnDashed;
    }
    
    private void CharacterControllerOnDashed(CharacterController characterController)
    {
        if (characterController == _owner && _owner != null)
        {
            _stopped = false;
        }
    }

    protected virtual void Update()
    {
        _curUltimateTimer += Time.deltaTime;
        _curPos = Transform.position;
        if (_followerIndex > 1)
        {
            _target = _targetTransform.position + _chainOffset;
        }
        else
        {
            _target = _targetTransform.position + _chainOffset;
        }
        if (_owner && _owner.CachedTransform)
        {
            
            // Horizontal target speed grows with the gap: with _followSpeed 2 and the target 3
            // units to the right it is 6, and within _distDelta it is zero.
            if (_target.x - _curPos.x > _distDelta)
            {
                _targetSpeed = _followSpeed * (_target.x - _curPos.x);
            }
            else if (_curPos.x - _target.x > _distDelta)
            {
                _targetSpeed = -_followSpeed * (_curPos.x - _target.x);
            }
            else
            {
                _targetSpeed = 0;
                _accelTime = 0;
            }
        
            // More than _hightDelta above the target pulls the follower down; otherwise the upward
            // test allows 1.4 extra units, while the speed still scales with target.y minus
            // current y.
            if (_curPos.y - _target.y > _hightDelta)
            {
                _targetVertSpeed = -_vertSpeed * (_curPos.y - _target.y);
            }
            else if (_target.y + 1.4f - _curPos.y > _hightDelta)
            {
                _targetVertSpeed = _vertSpeed * (_target.y - _curPos.y);
            }
            else
            {
                _targetVertSpeed = 0;
            }
        
            // Speeds step toward their targets without snapping, e.g. acceleration 10 at 50 fps
            // changes speed by 0.2 per frame; no step is taken once speed is past _maxSpeed in
            // that direction.
            if (_curSpeed < _targetSpeed && _curSpeed < _maxSpeed)
            {
                _curSpeed += _acceleration * Time.deltaTime;
            }
            else if (_curSpeed > _targetSpeed && _curSpeed > -_maxSpeed)
            {
                _curSpeed -= _acceleration * Time.deltaTime;
            }
        
            if (_curVertSpeed < _targetVertSpeed && _curVertSpeed < _maxSpeed)
            {
                _curVertSpeed += _acceleration * Time.deltaTime;
            }
            else if (_curVertSpeed > _targetVertSpeed && _curVertSpeed > -_maxSpeed)
            {
                _curVertSpeed -= _acceleration * Time.deltaTime;
            }
        
            _newX = _curPos.x + _curSpeed * Time.deltaTime;
            _newY = _curPos.y + _curVertSpeed * Time.deltaTime;

            // Rebuilds the position from the new x and y and the current z, so the follower keeps
            // its depth.
            Transform.position = _vector3x * _newX + _vector3y * _newY + _vector3z * _curPos.z;
        }
    }

    public virtual void Shot(bool repeat, bool ultimate)
    {
        if (repeat)
        {
            // Rescheduling comes first, so the loop continues on skipped ticks; ultimate calls
            // pass repeat false and neither reschedule, check nor reset _stopped.
            CoroutinesHolder.AfterSeconds(ref _coroutinePointer, _shotCooldown, delegate { Shot(true, false); });
        }

        if (repeat && _stopped)
        {
            return;
        }
       
        var projectTile =
            Instantiate(_projectilePref, Transform.position, Quaternion.identity);

        projectTile.Initialize(this, ultimate);

        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_shotSound);
        }

        if (repeat)
        {
            _stopped = true;
        }
    }

    public virtual void Ultimate()
    {
        _stopped = false;
        // Shots fire at _ultimateShotCooldown times 1 to N, e.g. 4 shots at 0.25 s fire at 0.25,
        // 0.5, 0.75 and 1 s; clearing _stopped also lets the next periodic tick fire.
        for (int i = 1; i <= _ultimateShotsNum; i++)
        {
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_ultimateShotCooldown * i, delegate { Shot(false, true); });
        }

        _curUltimateTimer = 0;
    }

    /// <summary>
    /// monster is dereferenced with no null check, so callers must pass one. Damage goes to the
    /// scroll's owner when a scroll is set. A kill is counted on the scroll; otherwise an elapsed
    /// ultimate timer starts Ultimate.
    /// </summary>
    public virtual void Attack(Monster monster)
    {
        CameraScript.Shake();
        if (_scroll != null)
        {
            monster.ReceiveDamage(_scroll.Owner.gameObject, WeaponType.None, _scroll.Damage);
        }

        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.PlayOneShot(_hitSound);
        }

        if (monster.IsDead)
        {
            if (_scroll != null)
            {
                _scroll.Kill();
            }
        }
        else
        {
            if (_curUltimateTimer >= _ultimateCooldown)
            {
                Ultimate();
            }
        }
    }

    protected virtual void OnDestroy()
    {
        CoroutinesHolder.Stop(ref _coroutinePointer);
        CharacterController.Dashed -= CharacterControllerOnDashed;
    }
}
