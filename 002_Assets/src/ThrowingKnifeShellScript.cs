/*
 * Drives a thrown knife or snowball: Start pushes the body with a fixed force, and Update destroys
 * the object once its lifetime runs out. The first valid trigger contact decides its fate, and
 * _isHit makes later contacts ignored. A living monster takes damage, then the shell bounces off
 * if the monster has disappeared or otherwise sticks to its mouth. Interaction triggers are sent
 * Trig and make a knife bounce or a snowball stick. Each hit resets the timer so the shell lingers
 * a few seconds before removal.
 */
using System.Runtime.CompilerServices;
using Assets.Scripts;
using Assets.Scripts.Enviroment;
using UnityEngine;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;

public class ThrowingKnifeShellScript : MonoBehaviour
{
    [SerializeField]
    private float LifeTime;
    /// <summary>
    /// Counts seconds since spawn or since the last hit; Update compares it with LifeTime every
    /// frame.
    /// </summary>
    private float LifeTimer;

    public AudioClip HitSound;

    private Transform _monsterTransform;
    private Transform _transform;

    private Rigidbody2D _rigidBody;
    private Vector3 _hitPos;

    //параметры
    private bool _isHit;
    [SerializeField]
    private bool _isSnowball;
    [SerializeField]
    private ParticleSystem _whiteParticles;
    [SerializeField]
    private float _damage;
    [SerializeField]
    private Vector2 _force;

    public GameObject Source { get; set; }

    private float _x;
    private float _y;

    void Start()
    {
        _transform = transform;

        this._rigidBody = GetComponent<Rigidbody2D>();
        this._rigidBody.AddForce(_force);
        gameObject.AddComponent<DayNightSpritesController>();
    }

    void Update()
    {
        LifeTimer += Time.deltaTime;
        if (LifeTimer > LifeTime)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sends the shell flying off: clears its velocity, turns on gravity and rotation, then kicks
    /// it with a random integer force, x in [-300, 300) and y in [400, 800). With the timer at 0
    /// and LifeTime at 2, Update removes it about two seconds later.
    /// </summary>
    private void Bounce()
    {
        if (!GameData.Settings.IsSoundsTurnedOff)
        {
            GetComponent<AudioSource>().PlayOneShot(HitSound);
        }

        this._isHit = true;
        _rigidBody.fixedAngle = false;
        LifeTimer = 0;
        LifeTime = 2f;
        _rigidBody.velocity = new Vector2(0, 0);
        _rigidBody.gravityScale = 3f;
        _x = Random.Range(-300, 300);
        _y = Random.Range(400, 800);
        _rigidBody.AddForce(new Vector2(_x, _y));
        if (!this._isSnowball)
        {
            // Only knives spin; a snowball flies off without torque.
            _rigidBody.AddTorque(Random.Range(-1000, 1000));
        }
    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (!_isHit)
        {
            if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
            {
                Monster monster = myTrigger.gameObject.GetComponent<Monster>();

                //ignore dead
                if (monster == null || monster.IsDead)
                {
                    return;
                }

                _isHit = true;

                if (!_isSnowball)
                {
                    monster.ReceiveDamage(Source, WeaponType.Knives, this._damage);
                }
                else
                {
                    monster.ReceiveDamage(Source, WeaponType.Knives, this._damage);
                    _whiteParticles.Play();
                }

                if (!GameData.Settings.IsSoundsTurnedOff)
                {
                    GetComponent<AudioSource>().PlayOneShot(HitSound);
                }

                GetComponent<BoxCollider2D>().enabled = false;

                //проверка на призрака
                if (monster.IsDisappeared)
                {
                    Bounce();
                }
                else if (_transform)
                {
                    // Parenting to the mouth and stopping physics makes the knife move along with
                    // the monster.
                    _transform.parent = monster.Mouth.transform;
                    _rigidBody.simulated = false;
                }
                else
                {
                    Destroy(gameObject, Random.Range(0f, 3f));
                    gameObject.SetActive(false);
                }


                // Overrides any LifeTime that Bounce just set; both give two seconds, after which
                // Update destroys a shell that bounced or stuck in the monster.
                LifeTimer = 0;
                LifeTime = 2.0f;
            }
            else if (myTrigger.gameObject.layer == (int)Consts.Layers.TriggerInteraction)
            {
                myTrigger.gameObject.SendMessage("Trig");

                if (!_isSnowball)
                {
                    Bounce();
                }
                else
                {
                    _isHit = true;
                    if (!GameData.Settings.IsSoundsTurnedOff)
                    {
                        GetComponent<AudioSource>().PlayOneShot(HitSound);
                    }

                    _rigidBody.simulated = false;
                    GetComponent<BoxCollider2D>().enabled = false;
                    if (_transform)
                    {
                        _transform.parent = myTrigger.gameObject.transform;
                    }
                    else
                    {
                        Destroy(gameObject, Random.Range(3f, 6f));
                        gameObject.SetActive(false);
                    }

                    LifeTimer = 0;
                    // A snowball stuck to an interaction object stays five seconds before Update
                    // removes it.
                    LifeTime = 5.0f;
                    _whiteParticles.Play();
                }
            }
        }
    }
}
