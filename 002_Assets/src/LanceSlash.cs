/*
 * Slash tied to a Lance. Initialize stores the weapon and grows the slash by 7% for each level
 * above 1. Trigger entries pass monsters on layers 21 or 9 to the lance's Attack and send "Trig"
 * to other objects tagged "Tnt". Initialize must run before any hit, because the trigger uses
 * _weapon.
 */
using Assets.Scripts.Player.Weapons;
using UnityEngine;

public class LanceSlash : MonoBehaviour
{
    [SerializeField] private Lance _weapon;
    [SerializeField] private float _lifeTime;
    [SerializeField] private Rigidbody2D _rigidBody;
    [SerializeField] private Vector3 _velocity;

    void Awake()
    {
        _rigidBody = GetComponent<Rigidbody2D>();
    }

    public void Initialize(Lance weapon, int level)
    {
        _weapon = weapon;
        // Level 3 gives 1 + 2 × 0.07 = 1.14 times the prefab scale.
        GetComponent<Transform>().localScale *= 1 + (level - 1) * 0.07f;
    }

    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
        {
            if (myTrigger.gameObject.GetComponent<Monster>())
            {
                Monster enemy = myTrigger.gameObject.GetComponent<Monster>();
                _weapon.Attack(enemy);
            }
        }
        else
           if (myTrigger.gameObject.tag == "Tnt")
           {
               myTrigger.gameObject.SendMessage("Trig");
           }
    }
}
