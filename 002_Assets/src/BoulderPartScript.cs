/*
 * Holds one debris piece that Shot flings with random force and spin. Enabling the piece again
 * returns it to where it started.
 */
using UnityEngine;

public class BoulderPartScript : MonoBehaviour
{
    public float VertForce;
    public float LifeTime;
    private float LifeTimer;
    public float MaxLifeTime;

    private Vector3 _startPos;
    private Transform _transform;
    private Vector3 _v2x = new Vector2(1f, 0f);
    private Vector3 _v2y = new Vector2( 0f, 1f);
    private Rigidbody2D _rigidbody;

    [SerializeField] private bool _isBloodCube;
    
    private BoxCollider2D _boxCollider;

    private void Awake()
    {
    }

    private void Start()
    {
        _transform = transform;
        _startPos = transform.position;
        _rigidbody = GetComponent<Rigidbody2D>();
        _boxCollider = GetComponent<BoxCollider2D>();
    }

    private void FixedUpdate()
    {
        LifeTimer += Time.deltaTime;
        if (LifeTimer > LifeTime)
        {
        }
    }

    public void Shot()
    {
        // This covers Shot being called before Start has cached the body.
        if (!_rigidbody)
        {
            SetRigidBody();
        }

        _boxCollider.enabled = true;
        // Zeroing the velocity first means each throw starts from rest and does not add to any
        // earlier motion.
        _rigidbody.velocity *= 0;
        LifeTime = Random.Range(.1f, MaxLifeTime);
        float VForce = 0;
        if (!_isBloodCube)
        {
            // The sideways push is taken from ±VertForce, or from the fixed ±400 for blood cubes.
            // The integer ranges exclude their upper bound, so the upward push is 400 to 899 and
            // the torque is -50 to 49.
            VForce = Random.Range(-VertForce, VertForce);
        }
        else
        {
            VForce = Random.Range(-400, 400);
        }
        int HForce = Random.Range(400, 900);
        _rigidbody.AddForce(_v2x * VForce + _v2y * HForce);
        int RotForce = Random.Range(-50, 50);
        _rigidbody.AddTorque(RotForce);
    }

    private void ReturnToStar()
    {
        _transform.position = _startPos;
        LifeTimer = 0;
        _rigidbody.velocity *= 0;
        gameObject.SetActive(false);
    }

    private void SetRigidBody()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so this check skips the reset on the first enable, when the
        // transform and body are not cached yet.
        if (_transform != null)
        {
            ReturnToStar();
        }
    }
}
