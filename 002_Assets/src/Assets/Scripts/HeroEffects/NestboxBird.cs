/*
 * A bird sprite that flies out from a nestbox and comes back to it. Initialize picks a random
 * launch angle and speed, and Update then moves the bird along that fixed direction while the
 * speed drains and the sprite spins. Once the speed falls below minus the return speed, the bird
 * flies straight back to the nestbox and removes itself when it is close. Without Initialize,
 * _nestbox stays unset and the first Update destroys the bird.
 */
using UnityEngine;

namespace Assets.Scripts.HeroEffects
{
    public class NestboxBird : MonoBehaviour
    {
        [SerializeField]
        private float _minSpeed;
        [SerializeField]
        private float _maxSpeed;
        [SerializeField]
        private float _acceleration;
        [SerializeField]
        private float _returnSpeed;
        [SerializeField]
        private float _angularVelocity;

        private CharacterController _nestbox;
        private Transform _transform;

        private Vector3 _launchDirection;
        private float _speed;
        private float _currentAngle;
        private bool _isAngleFixed;

        /// <summary>
        /// The speed starts positive and falls by _acceleration each second, so the bird slows,
        /// drifts backward, then returns; e.g. speed 5, acceleration 2, return speed 3 gives 0
        /// after 2.5 s and return mode after 4 s.
        /// </summary>
        private bool IsReturning
        { get { return _speed < -_returnSpeed; } }

        public void Initialize(CharacterController nestbox)
        {
            _nestbox = nestbox;

            // Integer Random.Range excludes 180, so the angle is 90 to 179 degrees, aiming up and
            // to the left. It is converted to radians for Cos and Sin, then back to degrees at the
            // end for the rotation.
            _currentAngle = Random.Range(90, 180) * Mathf.Deg2Rad;
            _speed = Random.Range(_minSpeed, _maxSpeed);
            _launchDirection = new Vector3(Mathf.Cos(_currentAngle), Mathf.Sin(_currentAngle));

            _currentAngle *= Mathf.Rad2Deg;
        }

        private void Awake()
        {
            _transform = transform;
        }

        private void Update()
        {
            if (!_nestbox)
            {
                Destroy(gameObject);
                return;
            }

            if (IsReturning)
            {
                var position = _nestbox.CachedTransform.position;
                var forward = position - _transform.position;

                _transform.position += forward.normalized * _returnSpeed * Time.deltaTime;
                _transform.rotation =  Quaternion.identity;

                // A squared distance of 0.5 is a distance of about 0.71 units.
                if (forward.sqrMagnitude < 0.5)
                    Destroy(gameObject);
            }
            else
            {
                _transform.position += _launchDirection * _speed * Time.deltaTime;
                _transform.rotation = Quaternion.AngleAxis(_currentAngle, Vector3.forward);

                _speed -= _acceleration * Time.deltaTime;

                // The spin runs once past two full turns, then snaps to 0 and stays fixed.
                if (_currentAngle > 720)
                {
                    _currentAngle = 0;
                    _isAngleFixed = true;
                }
                else if (!_isAngleFixed)
                {
                    _currentAngle += _angularVelocity * Time.deltaTime;
                }
            }
        }
    }
}
