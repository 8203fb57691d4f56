/*
 * A physics coin that Shot launches with a sound (unless sounds are off), a random upward force
 * and a spin. After LifeTime seconds it credits CoinPrice through UIController and plays coin
 * particles. A coin that is not pooled launches itself in Start and destroys itself at the end. A
 * pooled coin resets itself instead, goes back to the matching CoinPullScript list and
 * deactivates, which stops its Update until the pool activates it again.
 */
using UnityEngine;

public class CoinScript : MonoBehaviour
{
    #region Variables

    [SerializeField] AudioSource _audioSource;

    public float VertForce;
    public float LifeTime;
    float LifeTimer = 0;

    Transform _transform;

    Vector3 _targetPos;
    Vector3 _direction;
    Vector3 _normal;
    float _dirLength;
    float _dashTime;
    float _speed;
    Rigidbody2D _rigidbody;
    public int CoinPrice = 1;

    // Variables for calculating the trajectory
    float _x;               // Horizontal force
    float _y;               // Vertical force
    float _t;               // Torque

    public float Acceleration;
    Vector3 _startPos;
    public bool IsInPool = false;
    [SerializeField] bool _isSmallCoin;

    Vector3 _vector3xy = new Vector3(1f, 1f, 0f);
    Vector3 _vector3z = new Vector3(0f, 0f, 1f);
    Vector3 _zCompens = new Vector3(0f, 0f, 1f);
    Animator _anim;
    #endregion
    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _transform = transform;
        // The position captured here is where a pooled coin is moved back to when it is recycled.
        _startPos = _transform.position;
        _anim = GetComponent<Animator>();
    }
    void Start()
    {
        if (!IsInPool)
        {
            Shot();
        }
    }
    public void Shot()
    {
        if (_rigidbody == null)
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }
        if (!Assets.Scripts.Services.GameData.Settings.IsSoundsTurnedOff)
        {
            _audioSource.Play();
        }
        _rigidbody.isKinematic = false;
        LifeTimer = 0;
        // The integer overload excludes its max, giving -50 to 49. The float call for _y gives,
        // with VertForce 300, a value between 300 and 360.
        _x = Random.Range(-50, 50);
        _y = Random.Range(VertForce, 1.2f * VertForce);

        _rigidbody.AddForce(new Vector2(_x, _y));
        // Integer overload again, so the torque falls between -100 and 99.
        _t = Random.Range(-100, 100);
        _rigidbody.AddTorque(_t);
        if (_anim != null)
        {
            _anim.Play("Enterance");
        }
    }
    void Update()
    {
        LifeTimer += Time.deltaTime;
        // The timer restarts in both Shot and ReturnToStart, so each flight lasts about LifeTime
        // seconds.
        if (LifeTimer > LifeTime)
        {
            UIController.AddCoin(CoinPrice);
            ParticlesManager.Instance.CoinParticles(_transform.position, 25);
            ReturnToStart();
        }
    }
    private void ReturnToStart()
    {
        if (!IsInPool)
        {
            Destroy(gameObject);
        }
        else
        {
            _transform.position = _startPos;
            LifeTimer = 0;
            _rigidbody.velocity *= 0;
            // The price falls back to 1 so a recycled coin does not keep a big-coin value.
            CoinPrice = 1;
            if (_isSmallCoin)
            {
                CoinPullScript.Instance.ReturnSmallCoin(this);
            }
            else
            {
                CoinPullScript.Instance.ReturnBigCoin(this);
            }
            gameObject.SetActive(false);
        }
    }
}
