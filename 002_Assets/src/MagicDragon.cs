/*
 * A flying projectile that moves along x at _horizontalSpeed while its vertical speed follows an
 * AnimationCurve repeated in cycles, with its sprite turned to face its velocity. It damages
 * monsters and triggers interactions like the other spell hitboxes. When Scroll is null it skips
 * the damage and kill credit. After _lifeTime, Stop halts it, opens a portal, hides the sprite and
 * later destroys the object.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class MagicDragon : MonoBehaviour
{
    public Scroll Scroll;

    private Transform _transform;
    private Rigidbody2D _rigidBody;

    [SerializeField]
    private float _lifeTime;
    [SerializeField]
    private float _lifeTimer;
    [SerializeField]
    private float _horizontalSpeed;
    [SerializeField]
    private float _verticalSpeed;
    [SerializeField]
    private AnimationCurve _verticalSpeedCurve;
    [SerializeField]
    private float _curvCycleLengt;
    [SerializeField]
    private float _curvCoef;
    private float _curCycleTimer;

    private Vector2 _v2x = new Vector2(1f, 0f);
    private Vector2 _v2y = new Vector2(0f, 1f);

    private Vector3 _v3z = new Vector3(0f, 0f, -0.5f);
    private Vector2 _velocityVector;

    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip _hitSound;

    [SerializeField]
    private GameObject _dragonPortal;

    private void Start()
    {
        _transform = transform;
        _rigidBody = GetComponent<Rigidbody2D>();
        _audioSource = GetComponent<AudioSource>();
        CoroutinesHolder.Instance.AfterSeconds(_lifeTime, Stop);
    }

    private void Update()
    {
        _lifeTimer += Time.deltaTime;
        if (_lifeTimer < _lifeTime)
        {
            _curCycleTimer += Time.deltaTime;
            if (_curCycleTimer >= _curvCycleLengt)
            {
                // Subtracting instead of resetting to zero keeps the overshoot. For example, a
                // cycle length of 2 and a timer of 2.05 gives 0.05, so the cycles do not drift.
                _curCycleTimer -= _curvCycleLengt;
            }
            // Vertical speed is _verticalSpeed times the curve sampled at the cycle fraction 0..1,
            // times _curvCoef. For example, speed 3, a curve value of 0.5 and coef 2 give 3.
            _rigidBody.velocity = _v2x * _horizontalSpeed + _v2y * _verticalSpeed * _verticalSpeedCurve.Evaluate(_curCycleTimer / _curvCycleLengt) * _curvCoef;
            _velocityVector = _rigidBody.velocity;
            _velocityVector.Normalize();
            // Acos of the normalized y gives the angle from straight up, and subtracting 90 makes
            // motion along +x give 0. Rotating about -z turns the angle clockwise, so motion
            // straight up (acos 0, angle -90) points the sprite up. Acos ignores the sign of x, so
            // motion left or right with the same y gets the same angle.
            _transform.localRotation = Quaternion.AngleAxis(Mathf.Acos(_velocityVector.y) * 180f / Mathf.PI - 90f, _v3z);
        }
    }

    private void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
        {
            if ((bool)myTrigger.gameObject.GetComponent<Monster>())
            {
                var monster = myTrigger.gameObject.GetComponent<Monster>();
                if (monster != null && !monster.IsDead)
                {
                    if (Scroll != null)
                    {
                        monster.ReceiveDamage(Scroll.Owner.gameObject, Assets.Scripts.Player.Weapons.WeaponType.None, Scroll.Damage);
                    }
                    
                    if (!GameData.Settings.IsSoundsTurnedOff)
                    {
                        _audioSource.PlayOneShot(_hitSound);
                    }

                    if (monster.IsDead && Scroll != null)
                    {
                        Scroll.Kill();
                    }
                }
            }

            CameraScript.Shake();
        }
        else if (myTrigger.gameObject.layer == (int)Consts.Layers.TriggerInteraction)
        {
            myTrigger.gameObject.SendMessage("Trig");
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.PlayOneShot(_hitSound);
            }
        }
    }

    private void Stop()
    {
        _rigidBody.velocity *= 0f;
        _dragonPortal.gameObject.SetActive(true);
        // Timeline after Stop: the sprite hides at 0.4 s, the portal's Animator plays "Hide" at
        // 1.5 s, and the object is destroyed 2 s after that, 3.5 s after Stop.
        CoroutinesHolder.Instance.AfterSeconds(0.4f, () => { GetComponent<SpriteRenderer>().enabled = false; });
        CoroutinesHolder.Instance.AfterSeconds(1.5f, () => { _dragonPortal.GetComponent<Animator>().Play("Hide");
            CoroutinesHolder.Instance.AfterSeconds(2f, () => { Destroy(gameObject); });
        });
    }
}
