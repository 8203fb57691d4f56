/*
 * Trigger on the scythe that passes monsters on layers 21 or 9 to its ScytheWeapon's Attack, and
 * sends "Trig" to other objects tagged "Tnt".
 */
using Assets.Scripts.Player.Weapons;
using UnityEngine;

public class ScytheTrigger : MonoBehaviour
{
    [SerializeField] private ScytheWeapon _weapon;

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
