/*
 * Scrolls a background cloud left at its own Speed plus a tenth of the level's current speed, and
 * wraps it forward by MovDist once it trails the level controller by more than Border. The level
 * controller's transform serves as the moving reference point.
 */
using UnityEngine;
using Assets.Scripts.Extentions;
using Assets.Scripts.Level;

public class BackCloud : MonoBehaviour
{
    private Transform _transform;
    private Vector3 _curPos;
    public float Speed;

    public float Border;
    private Transform _parentTransform;
    public float MovDist;
    private Vector3 _vectorSpeed;
    private Vector3 _vector3x = new Vector3(1f, 0f, 0f);

    private Vector3 _vectrorMovDist;

    private void Start()
    {
        _transform = transform;
        _parentTransform = MonoSingleton<LevelController>.Instance.transform;
        // Negated so that a positive Speed drifts left. For example, with Speed 1, a level speed
        // of 10 and a deltaTime of 0.1, each frame moves the cloud 0.1 + 0.1 = 0.2 units left.
        _vectorSpeed = new Vector3(-Speed, 0, 0);
        _vectrorMovDist = new Vector3(MovDist, 0, 0);
        _curPos = _transform.position;
    }

    private void Update()
    {
        _curPos = _transform.position;
        _transform.position = _curPos + _vectorSpeed * Time.deltaTime - _vector3x * (MonoSingleton<LevelController>.Instance.CurSpeed * 0.1f * Time.deltaTime);

        if (_parentTransform.position.x - _transform.position.x > Border)
        {
            // The jump is measured from the position before this frame's movement.
            _transform.position = _curPos + _vectrorMovDist;
        }
    }
}
