using Assets.Scripts;
using UnityEngine;

/// <summary>
/// When the player enters its trigger, this object flies off upward at a random horizontal speed
/// for 10 seconds. It then snaps back to Parent's position and waits to be triggered again.
/// </summary>
public class BirdScript : MonoBehaviour
{
    public bool isTriggered;
    public GameObject Parent;
    private float _direction;
    public float _flightTime;
    private Vector3 _startPos;
    private Vector3 _curPos;
    private Vector3 _directionVector;

    private void Start()
    {
        _curPos = transform.position;
        // The upward speed is 10 units per second, and x is replaced when the flight is triggered.
        _directionVector = new Vector3(_direction, 10f, 0f);
    }

    private void Update()
    {
        if (isTriggered)
        {
            _curPos += _directionVector * Time.deltaTime;
            _flightTime += Time.deltaTime;
            // After more than 10 seconds of flight, the object returns to Parent and the timer
            // resets.
            if (_flightTime > 10f)
            {
                _curPos = Parent.transform.position;
                isTriggered = false;
                _flightTime = 0f;
            }
            transform.position = _curPos;
        }
    }

    private void OnTriggerEnter2D(Collider2D Coll)
    {
        if (Coll.gameObject.layer == (int)Layer.Player)
        {
            isTriggered = true;
            // The integer overload of Random.Range gives a whole number from -10 to 9.
            _direction = Random.Range(-10, 10);
            _directionVector.x = _direction;
        }
    }
}
