/*
 * Moves an orb each frame to trail its owner at an offset, and destroys the orb once the owner is
 * gone. Initialize must supply the owner before the first Update. Horizontally, the orb chases at
 * a speed proportional to its distance when that distance exceeds _distDelta. Within that band it
 * moves at the constant _speed. Vertically, it is pulled toward the target outside a band set by
 * _hightDelta and a 1.4 offset.
 */
using Assets.Scripts.Player.Spells;
using UnityEngine;

public class OrbOfVoidCenter : MonoBehaviour
{
    private CharacterController _owner;
    private Transform _transform;
    private Vector3 _vector3x = new Vector3(1f, 0f, 0f);
    private Vector3 _vector3y = new Vector3(0f, 1f, 0f);
    private Vector3 _vector3z = new Vector3(0f, 0f, 1f);


    private Vector3 _curPos;
    private Vector3 _target;

    [SerializeField]
    private float _distDelta;
    [SerializeField]
    private Vector3 _targetOffset;
    private float _accelTime;
    private float _curSpeed;
    [SerializeField]
    private float _followSpeed;
    [SerializeField]
    private float _speed;

    [SerializeField]
    private float _curVertDist;
    [SerializeField]
    private float _hightDelta;
    [SerializeField]
    private float _vertSpeed;
    [SerializeField]
    private float _acceleration;
    [SerializeField]
    private float _curVertSpeed;

    private float _newX;
    private float _newY;

    private Scroll _scroll;

    private void Start()
    {
        _transform = transform;
    }

    public void Initialize(CharacterController owner, Scroll scroll)
    {
        _owner = owner;
        _scroll = scroll;
    }

    void Update()
    {
        // Unity's null check catches both an owner never set and one that was destroyed.
        if (!_owner)
        {
            Destroy(gameObject);
            return;
        }
        _curPos = _transform.position;
        _target = _owner.CachedTransform.position + _targetOffset;

        if (_owner && _owner.CachedTransform)
        {
            if (_target.x - _curPos.x > _distDelta)
            {
                // Example: _followSpeed 2, _distDelta 1, target 5 ahead gives 2*(5+1) = 12 units
                // per second.
                _curSpeed = _followSpeed * (_target.x - _curPos.x + _distDelta);
            }
            else if (_curPos.x - _target.x > _distDelta)
            {
                // Example: same values with the orb 5 ahead gives -2*(5-1) = -8.
                _curSpeed = -_followSpeed * (_curPos.x - _target.x - _distDelta);
            }
            else
            {
                // Inside the band the orb moves at the fixed _speed, not toward the target.
                _curSpeed = _speed;
                _accelTime = 0;
            }

            if (_curPos.y - _target.y > _hightDelta)
            {
                // Example: _vertSpeed 1 with the orb 3 above the target gives -3.
                _curVertSpeed = -_vertSpeed * (_curPos.y - _target.y);
            }
            else if (_target.y + 1.4f - _curPos.y > _hightDelta)
            {
                // The test uses target.y+1.4 but the speed uses target.y: with _hightDelta 0.2 and
                // the orb 1 above, 0.4 > 0.2 gives speed -1.
                _curVertSpeed = _vertSpeed * (_target.y - _curPos.y);
            }
            else
            {
                _curVertSpeed = 0;
            }

            _newX = _curPos.x + _curSpeed * Time.deltaTime;
            _newY = _curPos.y + _curVertSpeed * Time.deltaTime;
            // Builds the new position from the axis vectors, keeping the orb's current z.
            _transform.position = _vector3x * _newX + _vector3y * _newY + _vector3z * _curPos.z;
        }
    }

    public void Attack()
    {
    }
}
