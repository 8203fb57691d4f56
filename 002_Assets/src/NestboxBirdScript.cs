/*
 * Flings the object away with a random push and spin, then after ThrowAwayTime seconds flies it
 * back to the player and removes it on contact. Start applies the force and torque and schedules
 * ReturnToNest by name through Invoke. ReturnToNest stops the physics and sets _isReturnTime,
 * which gates both the flight in Update and the trigger check. Until then, the physics engine
 * moves the object and Update only checks the player.
 */
using UnityEngine;

public class NestboxBirdScript : MonoBehaviour
{
    Transform _transform;
    public CharacterController Player;

    public float ThrowAwayTime;

    Rigidbody2D _rigidbody;
    public float Force;
    Vector3 _vector3x = new Vector3(1, 0, 0);
    Vector3 _vector3y = new Vector3(0, 1, 0);
    Vector3 _vector3z = new Vector3(0, 0, 1);
    bool _isReturnTime;

    //FlyMoving-------------------------------
    public float DistDelta;
    float AccelTime, Speed, CurSpeed;
    float _newX, _newY;
    public float CurVertSpeed, VertSpeed;
    Vector3 _curPos;

    public float FollowSpeed;
    public float HightDelta;

    // Use this for initialization
    void Start()
    {
        _transform = transform;
        _rigidbody = GetComponent<Rigidbody2D>();

        //вращение
        float forceX = Random.Range(-Force * 0.5f, -Force * 1.5f);
        float forceY = Random.Range(Force, Force * 2.5f);

        GetComponent<Rigidbody2D>().AddForce(new Vector2(forceX, forceY));

        // A negative torque spins the body clockwise in 2D.
        int torgue = Random.Range(-1000, -500);
        GetComponent<Rigidbody2D>().AddTorque(torgue);

        // The string must match the method name exactly; after a rename the object would never
        // come back.
        Invoke("ReturnToNest", ThrowAwayTime);
    }

    // Update is called once per frame
    void Update()
    {
        if (Player == null)
            Destroy(gameObject);

        if (_isReturnTime && Player != null && Player.CachedTransform != null)
        {
            _curPos = _transform.position;
            //FlyMoving-------------------------------
            if (Player.CachedTransform.position.x - _transform.position.x > DistDelta)
            {
                // Unlike the cart, the horizontal speed here is a fixed FollowSpeed, not scaled by
                // distance. Speed is never assigned in this class, so within DistDelta the object
                // stops moving sideways.
                CurSpeed = FollowSpeed;
            }
            else
            {
                if (_transform.position.x - Player.CachedTransform.position.x > DistDelta)
                {
                    CurSpeed = -FollowSpeed;
                }
                else
                {
                    CurSpeed = Speed;
                    AccelTime = 0;
                }
            }

            if (gameObject.transform.position.y - Player.CachedTransform.position.y + 1.4f > HightDelta)
            {
                CurVertSpeed = -VertSpeed * (_transform.position.y - Player.CachedTransform.position.y + 1.4f);
            }
            else if (Player.CachedTransform.position.y + 1.4f - gameObject.transform.position.y > HightDelta)
            {
                CurVertSpeed = VertSpeed * (Player.CachedTransform.position.y + 1.4f - _transform.position.y);
            }
            else
            {
                CurVertSpeed = 0;
            }

            _newX = _curPos.x + CurSpeed * Time.deltaTime;
            _newY = _curPos.y + CurVertSpeed * Time.deltaTime;

            _transform.position = _vector3x * _newX + _vector3y * _newY + _vector3z * _curPos.z;
        }
    }

    void ReturnToNest()
    {
        // Kinematic with zero velocity stops gravity and leftover momentum from fighting the
        // position writes in Update. Rotation is frozen and reset to upright.
        _rigidbody.isKinematic = true;
        _rigidbody.velocity = Vector2.zero;
        _rigidbody.freezeRotation = true;
        _transform.localRotation = Quaternion.identity;

        _isReturnTime = true;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        //catch player && finish
        if (_isReturnTime && coll.gameObject.tag == "Player")
        {
            Destroy(gameObject);
        }
    }
}
