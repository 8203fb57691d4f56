/*
 * Scythe slash that removes itself _lifeTime seconds after Initialize. It passes monsters on
 * layers 21 or 9 that it touches to the scythe's Attack and sends "Trig" to other objects tagged
 * "Tnt".
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using UnityEngine;

public class ScytheSlash : MonoBehaviour
{
    private Assets.Scripts.Player.Weapons.ScytheWeapon _weapon;

    [SerializeField] private float _lifeTime;

    public void Initialize(Assets.Scripts.Player.Weapons.ScytheWeapon weapon, int level)
    {
        _weapon = weapon;
        // Level 1 keeps the prefab size; level 4 gives 1 + 3 × 0.07 = 1.21.
        GetComponent<Transform>().localScale *= 1 + (level - 1) * 0.07f;
        // The timer runs on the shared coroutine holder, so it starts only when Initialize is
        // called.
        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_lifeTime, () => Destroy(gameObject));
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
