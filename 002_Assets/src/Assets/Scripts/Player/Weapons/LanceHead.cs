/*
 * Trigger on the lance head that passes monsters on layers 21 or 9 to the Lance's Attack, and
 * sends "Trig" to other objects tagged "Tnt".
 */
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public class LanceHead : MonoBehaviour
    {
        [SerializeField] private Lance _weapon;
        void OnTriggerEnter2D(Collider2D myTrigger)
        {
            // The tag test runs only when the layer check fails.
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
}
