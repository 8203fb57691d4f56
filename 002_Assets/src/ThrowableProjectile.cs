/*
 * Base class for thrown projectiles. Each one flies from the force given in Shot, damages the
 * first living monster it touches, then bounces off or is removed, and destroys itself once its
 * lifetime runs out. _isHit lets only one hit deal damage. After a hit the lifetime is reset to
 * two seconds, so a bouncing projectile is stopped two seconds after impact. Subclasses give the
 * weapon type used for damage and may override removal.
 */
using Assets.Scripts;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using UnityEngine;

public abstract class ThrowableProjectile : MonoBehaviour
{
    [SerializeField] private float LifeTime;
    public AudioClip HitSound;
    [SerializeField] private float _damage;
    private float _elapsedLifetime;
    private bool _isHit;

    public GameObject Source { get; set; }

    protected Transform CachedTransform { get; private set; }
    protected Rigidbody2D Rigidbody { get; private set; }
    protected abstract WeaponType OwningWeaponType { get; }

    private void Start()
    {
        CachedTransform = transform;
        Rigidbody = GetComponent<Rigidbody2D>();
        gameObject.AddComponent<Assets.Scripts.Enviroment.DayNightSpritesController>();
    }

    private void Update()
    {
        _elapsedLifetime += Time.deltaTime;
        if (_elapsedLifetime > LifeTime)
        {
            Stop();
        }
   }

   public void ChangeDamage(float newdamage)
   {
       _damage = newdamage;
   }

    public void Shot(Vector2 force)
    {
        // The body is fetched here because Shot is called right after Instantiate, before Start
        // has run and set Rigidbody.
        Rigidbody = GetComponent<Rigidbody2D>();
        Rigidbody.AddForce(force);
    }

    private void Bounce()
    {
        if (false == GameData.Settings.IsSoundsTurnedOff)
        {
            GetComponent<AudioSource>().PlayOneShot(HitSound);
        }

        _isHit = true;
        // Freeing rotation and raising gravity make the bounced projectile tumble. The push is
        // random: x in -300..299 and y in 400..799, with the int overload excluding the maximum,
        // so it arcs up and falls.
        Rigidbody.fixedAngle = false;
        _elapsedLifetime = 0f;
        LifeTime = 2f;
        Rigidbody.velocity = new Vector2(0, 0);
        Rigidbody.gravityScale = 3;
        Rigidbody.AddForce(new Vector2(Random.Range(-300, 300), Random.Range(400, 800)));
    }

    protected void Stop()
    {
        _isHit = true;

        Rigidbody.velocity = new Vector2(0, 0);
        GetComponent<BoxCollider2D>().enabled = false;
        Rigidbody.simulated = false;
        Destroy(this.gameObject);
    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
    if (false == _isHit)
    {
        if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
        {
            var monster = myTrigger.gameObject.GetComponent<Monster>();
            // A missing or dead monster returns before _isHit is set, so the projectile keeps
            // flying and can still hit another target.
            if (monster == null || monster.IsDead)
            {
                return;
            }

            _isHit = true;
            monster.ReceiveDamage(Source, OwningWeaponType, _damage);

            if (false == GameData.Settings.IsSoundsTurnedOff)
            {
                GetComponent<AudioSource>().PlayOneShot(HitSound);
            }

            GetComponent<BoxCollider2D>().enabled = false;

            // A disappeared monster makes the projectile bounce off; otherwise it is removed
            // through the overridable DestroyProjectile.
            if (monster.IsDisappeared)
            {
                Bounce();
            }
            else
            {
                DestroyProjectile(monster);
            }
            // This reset matters for the bounce path, where Update keeps running and calls Stop
            // after two seconds.
            _elapsedLifetime = 0f;

            LifeTime = 2f;
        }
        else if (myTrigger.gameObject.layer == (int)Consts.Layers.TriggerInteraction)
        {
               // Interaction triggers get the "Trig" message without marking a hit, so the
               // projectile flies on.
               myTrigger.gameObject.SendMessage("Trig");
        }
    }
    }

    protected virtual void DestroyProjectile(Monster monster)
    {
        // The object is hidden at once and destroyed after a random delay of 0 to 3 seconds.
        Destroy(gameObject, Random.Range(0f, 3f));
        gameObject.SetActive(false);
    }
}
