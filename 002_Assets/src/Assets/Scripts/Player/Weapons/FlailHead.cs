/*
 * Forwards hits from the flail head: monsters on the trigger or projectile layers go to
 * Flail.Attack, and objects tagged Tnt get a Trig message.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Weapons
{
    public class FlailHead : MonoBehaviour
    {
        [SerializeField]
        private Flail _flail;

        private void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if ((myTrigger.gameObject.layer == (int) Consts.Layers.TriggerLayerIndex) ||
                (myTrigger.gameObject.layer == (int) Consts.Layers.ProjectileLayerIndex))
            {
                if (myTrigger.gameObject.GetComponent<Monster>())
                {
                    Monster monster = myTrigger.gameObject.GetComponent<Monster>();
                    _flail.Attack(monster);
                }
                // Objects on those layers stop here, so they never reach the Tnt check.
                return;
            }

            if (myTrigger.gameObject.tag == "Tnt")
            {
                myTrigger.gameObject.SendMessage("Trig");
            }
        }
    }
}
