/*
 * Moves a follower that hops along behind its owner, catching up horizontally and dashing when it
 * falls too far back. Update builds a horizontal speed from the gap to the owner's x. It also runs
 * an accelerate–cruise–decelerate dash profile that overrides the rigidbody velocity, and feeds
 * the speed into the body while climbing or airborne. Collision callbacks drive a ground cycle:
 * landing calls Grounded, which stops the body and holds a push pose for _pushTime, and a later
 * upward contact then calls Jump. The flags _grounded, _pushing, _jumping, _wallClimbing and
 * _isDashing are shared between Update and these callbacks, and they gate each other.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
    public abstract class JumpingFollower : TeleportingFollower
    {
        [SerializeField]
        private Vector2 _jumpForce;
        [SerializeField]
        private float _maxSpeed;
        [SerializeField]
        private float _acceleration;

        [SerializeField]
        private float _pushTime;

        [SerializeField]
        private float _dashAccelTime;

        [SerializeField]
        private float _dashSpeedBase;
        [SerializeField]
        private float _dashAcceleration;
        [SerializeField]
        private float _dashDeceleration;
        [SerializeField]
        private float _dashCruiseTime;
        [SerializeField]
        private float _speedDeceleration;
        [SerializeField]
        private AudioClip _dashSound;
        [SerializeField]
        private float _dashDist;

        [SerializeField]
        private float _followDist;

        private Rigidbody2D _rigidBody;

        Animator _animator;

        /// <summary>
        /// Forward speed built up while the follower lags behind the owner. It reaches the body as
        /// x velocity only while jumping, or as y velocity while wall climbing.
        /// </summary>
        private float _horizontalSpeed;
        private bool _isDashing;
        /// <summary>
        /// Seconds since the current dash began, compared against _dashAccelTime and
        /// _dashCruiseTime.
        /// </summary>
        private float _curDashTime;

        private bool _grounded;
        private bool _jumping;
        private bool _pushing;
        private bool _wallClimbing;

        /// <summary>
        /// Handle for the pending end-of-push callback, passed by ref so Grounded and OnDestroy
        /// work on the same one.
        /// </summary>
        IEnumerator _jumpCoroutinePointer;

        protected override void Awake()
        {
            base.Awake();

            _rigidBody = GetComponent<Rigidbody2D>();
            _animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Current dash speed, and the vertical speed captured when the dash started so it can be
        /// restored when the dash ends.
        /// </summary>
        private float _dashSpeed;
        private float _prevVertSpeed;

        protected override void Update()
        {
            base.Update();

            // While the base reports the follower stopped, nothing here touches the rigidbody.
            if(IsStopped)
            {
                return;
            }

            // Catch-up only starts once the follower is more than _followDist behind the owner on
            // x. Example: owner at x=10, _followDist=2, _dashDist=3 and follower at x=4 give a gap
            // of 10-2-4=4, which exceeds 3, so a dash starts; at x=6 the gap is 2 and it only
            // accelerates.
            if (CachedTransform.position.x < Owner.CachedTransform.position.x - _followDist)
            {
                if (!_isDashing)
                {
                    if (Owner.CachedTransform.position.x - _followDist - CachedTransform.position.x > _dashDist)
                    {
                        Dash();
                    }
                }

                // The check comes before the increment, so speed can pass _maxSpeed by up to one
                // frame's acceleration.
                if (_horizontalSpeed < _maxSpeed)
                {
                    _horizontalSpeed += _acceleration * Time.deltaTime;
                }
            }
            else if (_horizontalSpeed > 0)
            {
                // Slowing uses _acceleration scaled by _speedDeceleration and is clamped at zero.
                _horizontalSpeed = Mathf.Max(0, _horizontalSpeed - _acceleration * _speedDeceleration * Time.deltaTime);
            }

            if (_isDashing)
            {
                _curDashTime += Time.deltaTime;

                // Dash profile: speed rises for the first _dashAccelTime seconds, stays flat until
                // _dashCruiseTime, then falls by _dashDeceleration per second.
                if (_curDashTime < _dashAccelTime)
                {
                    _dashSpeed += _dashAcceleration * Time.deltaTime;
                }
                else if (_curDashTime >= _dashCruiseTime && _curDashTime > _dashCruiseTime)
                {
                    _dashSpeed -= _dashDeceleration * Time.deltaTime;
                }

                // The dash velocity is purely horizontal, so vertical motion is cancelled for the
                // whole dash.
                _rigidBody.velocity = Vector2.right * _dashSpeed;

                // Once the speed reaches zero the dash ends, and the vertical speed saved in Dash
                // is restored with no horizontal speed.
                if (_dashSpeed <= 0)
                {
                    _isDashing = false;
                    _curDashTime = 0;
                    _rigidBody.velocity = new Vector2(0, _prevVertSpeed);
                    _dashSpeed = 0;
                }
            }

            // On a wall the climb speed goes into the vertical velocity: the dash speed while
            // dashing, otherwise the catch-up speed.
            if (_wallClimbing)
            {
                _rigidBody.velocity = _isDashing ? new Vector2(_rigidBody.velocity.x, _dashSpeed) : new Vector2(_rigidBody.velocity.x, _horizontalSpeed); ;
            }
            else if (_jumping && !_isDashing)
            {
                // In the air and not dashing, the catch-up speed drives x while gravity keeps y.
                _rigidBody.velocity = new Vector2(_horizontalSpeed, _rigidBody.velocity.y);
            }
        }

        /// <summary>
        /// Set by an upward contact on layer 23 and consumed by the next Jump, which then adds 60%
        /// more force; Dash clears it.
        /// </summary>
        private bool _isBaloonJump;

        void OnCollisionEnter2D(Collision2D collision)
        {
            CollisionDetection(collision);
        }

        void OnCollisionStay2D(Collision2D collision)
        {
            CollisionDetection(collision);
        }

        /// <summary>
        /// Leaving any layer-8 collider ends wall climbing.
        /// </summary>
        private void OnCollisionExit2D(Collision2D collision)
        {
            if (collision.gameObject.layer == 8)
            {
                _wallClimbing = false;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Stops the pending end-of-push callback through the same handle Grounded used.
            CoroutinesHolder.Stop(ref _jumpCoroutinePointer);
        }

        private void CollisionDetection(Collision2D collision)
        {
            // Each contact is checked separately, so one collision with several contacts can both
            // ground or jump the follower and mark wall climbing.
            foreach (ContactPoint2D contact in collision.contacts)
            {
                if (collision.gameObject.layer == 8)
                {
                    // Only layer-8 contacts whose normal is exactly vertical and points up count
                    // as landings. The first one grounds the follower; a later one launches a jump
                    // once the push pose has ended and no jump is under way.
                    if (contact.normal.x == 0)
                    {
                        if (contact.normal.y > 0)
                        {
                            if (!_grounded)
                            {
                                Grounded();
                            }
                            else if (_grounded && !_pushing && !_jumping)
                            {
                                Jump();
                            }
                        }
                    }
                }

                if (collision.gameObject.layer == 23)
                {
                    if (contact.normal.y > 0)
                    {
                        _isBaloonJump = true;

                        if (!_grounded)
                        {
                            Grounded();
                        }
                        else if (_grounded && !_pushing && !_jumping)
                        {
                            Jump();
                        }
                    }
                }

                // A layer-8 contact with a negative x normal marks wall climbing until
                // OnCollisionExit2D.
                if (contact.normal.x < 0 && collision.gameObject.layer == 8)
                {
                    _wallClimbing = true;
                }
            }
        }

        /// <summary>
        /// Landing stops the body, plays the push animation and keeps _pushing set for _pushTime
        /// seconds, which blocks Jump from the contact callbacks until then.
        /// </summary>
        void Grounded()
        {
            _grounded = true;
            _pushing = true;
            _jumping = false;
            _rigidBody.velocity *= 0;

            _animator.Play("Pushing");

            CoroutinesHolder.AfterSeconds(ref _jumpCoroutinePointer, _pushTime, () => _pushing = false);
        }

        void Jump()
        {
            // No jump starts during a dash, because the dash profile owns the velocity.
            if (_isDashing)
            {
                return;
            }

            _animator.Play("Idle");

            _rigidBody.AddForce(_jumpForce);

            if (_isBaloonJump)
            {
                // A jump off layer 23 applies 1.6 times _jumpForce in total.
                _rigidBody.AddForce(_jumpForce * 0.6f);
                _isBaloonJump = false;
            }

            _jumping = true;

            // _grounded stays true for 0.2 s after take-off while _jumping is also true, so
            // contacts neither ground nor jump again. After that, the next upward contact lands
            // the follower.
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.2f, () => _grounded = false);
        }

        protected override void Teleportation()
        {
            base.Teleportation();
            // Teleporting clears any momentum.
            _rigidBody.velocity *= 0;
        }

        private void Dash()
        {
            _curDashTime = 0;

            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.PlayOneShot(_dashSound);
            }

            _isDashing = true;
            // Vertical speed is saved here because the dash overwrites it and ends by restoring
            // it.
            _prevVertSpeed = _rigidBody.velocity.y;
            _dashSpeed = _dashSpeedBase;
            _animator.Play("Pushing");
            _isBaloonJump = false;
        }

    }
}
