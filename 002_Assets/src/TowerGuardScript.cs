/*
 * Drives a guard that trails the player horizontally and rides on top of them vertically. It fires
 * GuardArrow copies on a timer that speeds up with the combo score, and it gets knocked away by
 * physics once the player dies. Start must run first to cache the rigidbodies, animator and crown
 * transform. The fire timer only counts down in OnTriggerStay2D while a "Monster"-tagged collider
 * overlaps.
 */
using UnityEngine;

public class TowerGuardScript : MonoBehaviour
{
    public CharacterController Player;
    private Transform _transform;
    private Vector3 _curPos;
    public float DistDelta;
    private float AccelTime, CurSpeed;
    public float FollowSpeed;
    public float Speed;
    public float HightDelta;
    public float VertSpeed;
    public float Acceleration;

    public float _curVertSpeed;
    public GameObject GuardSprite;
    private Animator _guardAnim;
    private Rigidbody2D _playerRigidBody;
    private Rigidbody2D _rigidbody;
    public float _curDist;
    public bool _coll;
    /// <summary>
    /// The base shot interval in seconds. A full combo shortens it by 1.5.
    /// </summary>
    private float _fireRate = 2f;
    private float _fireTimer = 1f;
    private Vector3 _vector3x = new Vector3(1f, 0f, 0f);
    private Vector3 _vector3y = new Vector3(0f, 1f, 0f);
    private Vector3 _vector3z = new Vector3(0f, 0f, 1f);

    private float _newX;
    private float _newY;
    private float _newZ;
    private float _curCombo;
    public float MaxCombo;
    private Transform _crownTransform;
    private Vector3 _baseCrownScale;
    public ParticleSystem _particles;
    public GameObject GuardArrow;

    private bool _isDead;

    private void Start()
    {
        _transform = transform;
        _guardAnim = GuardSprite.GetComponent<Animator>();
        _playerRigidBody = Player.GetComponent<Rigidbody2D>();
        _rigidbody = GetComponent<Rigidbody2D>();
        _crownTransform = GuardSprite.transform;
        _baseCrownScale = _crownTransform.localScale;
    }

    private void Update()
    {
        if (!Player)
        {
            Destroy(gameObject);
        }

        if (!_isDead && Player.IsDead)
        {
            // The flag makes the knockback happen only once. Switching off kinematic mode hands
            // the body to physics. The force is 200 along x and 100 to 299 along y, and the torque
            // is -1000 to -501.
            _isDead = true;
            var forceX = Random.Range(200, 200);
            var forceY = Random.Range(100, 300);
            var torque = Random.Range(-1000, -500);

            _rigidbody.isKinematic = false;
            _rigidbody.AddTorque(torque);
            _rigidbody.AddForce(new Vector2(forceX, forceY));
        }

        // _curCombo follows the highest recent Combo.Points, loses one point every three seconds,
        // and is capped at MaxCombo.
        if (Assets.Scripts.UI.Combo.Points > _curCombo)
        {
            _curCombo = Assets.Scripts.UI.Combo.Points;
        }

        if (_curCombo > 0)
        {
            _curCombo -= Time.deltaTime / 3;
        }

        if (_curCombo >= MaxCombo)
        {
            _curCombo = MaxCombo;
        }

        if (_fireTimer <= 0)
        {
            Instantiate(GuardArrow, _transform.position, Quaternion.identity);
            // For example, with a combo of 0 the interval is 2 seconds, at half of MaxCombo it is
            // 1.25, and at MaxCombo it is 0.5. Firing sits before the death check, so the guard
            // keeps shooting after the player dies.
            _fireTimer = _fireRate - 1.5f * _curCombo / MaxCombo;
        }

        if (_isDead)
        {
            return;
        }

        _curPos = _transform.position;

        if (Player && Player.CachedTransform)
        {
            // Both branches work out to FollowSpeed × (player.x + DistDelta − guard.x), steering
            // the guard toward a spot DistDelta ahead of the player. With FollowSpeed 2, DistDelta
            // 1 and the player 0.5 ahead, the speed is 2 × 1.5 = 3. The plain Speed applies only
            // at exactly that spot.
            if (Player.CachedTransform.position.x - _transform.position.x > -DistDelta)
            {
                AccelTime += Time.deltaTime;
                CurSpeed = FollowSpeed * (Player.CachedTransform.position.x - _transform.position.x + DistDelta);
            }
            else if(_transform.position.x - Player.CachedTransform.position.x > DistDelta)
            {
                AccelTime += Time.deltaTime;
                CurSpeed = -FollowSpeed * (_transform.position.x - Player.CachedTransform.position.x - DistDelta);
            }
            else
            {
                CurSpeed = Speed;
                AccelTime = 0;
            }

            _newX = _curPos.x + CurSpeed * Time.deltaTime;
            // 0.9 is the height at which the guard sits on the player. A value of zero or below
            // means it is at or beneath that seat.
            _curDist = (transform.position.y - Player.CachedTransform.position.y) - 0.9f;

            if (_curDist <= 0 && !Player.IsDead)
            {
                // When seated and the player is rising, the guard copies the player's upward speed
                // and snaps onto the seat. Otherwise _newY keeps last frame's value.
                if (_playerRigidBody.velocity.y > 0)
                {
                    _curVertSpeed = _playerRigidBody.velocity.y;

                    _newY = Player.CachedTransform.position.y + 0.9f;
                }
            }
            else
            {
                // When above the seat, the guard falls with its own constant Acceleration.
                _curVertSpeed -= Acceleration * Time.deltaTime;
                _newY = _curPos.y + _curVertSpeed * Time.deltaTime;
            }

            // Rebuilds the position from its parts so that z stays unchanged.
            _transform.position = _vector3x * _newX + _vector3y * _newY + _vector3z * _curPos.z;
        }
    }

    private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Monster")
        {
            _fireTimer -= Time.deltaTime;
        }
    }
}
