/*
 * A short-lived spark that is pushed in a random direction at Start and destroyed after _lifeTime.
 * It hurts any living Monster it touches on layers 21 or 9 with its scroll's damage, and reports
 * kills back to that scroll. Initialize supplies the scroll; without it the spark still shakes the
 * camera but deals no damage.
 */
using UnityEngine;

public class Spark : MonoBehaviour
{
    [SerializeField]
    private float _lifeTime;
    [SerializeField]
    private float _force;

    private Scroll _scroll;

    public void Initialize(Scroll scroll)
    {
        _scroll = scroll;
    }

	void Start () 
    {
        // The direction comes from a unit square, not a circle, so the push ranges from zero to
        // about 1.41 times _force.
        GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)) * _force);
        Destroy(gameObject, _lifeTime);
	}
	
    void Update() 
    { 

    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        // The spark is not destroyed on a hit, so one spark can strike several monsters during its
        // lifetime.
        if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
        {
            if (myTrigger.gameObject.GetComponent<Monster>())
            {
                Monster monster = myTrigger.gameObject.GetComponent<Monster>();

                if (monster != null && !monster.IsDead)
                {
                    if (_scroll != null)
                    {
                        monster.ReceiveDamage(_scroll.Owner.gameObject, Assets.Scripts.Player.Weapons.WeaponType.None, _scroll.Damage);
                    }

                    // The monster was alive before this hit, so a death here is credited to this
                    // spark.
                    if (monster.IsDead && _scroll != null)
                    {
                        _scroll.Kill();
                    }
                }

                CameraScript.Shake();
            }
        }
    }

    public void Attack(Monster monster)
    {

    }
}
