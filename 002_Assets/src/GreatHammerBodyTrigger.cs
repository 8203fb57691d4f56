/*
 * Routes 2D trigger contacts: a Monster on layer 21 or 9 is passed to the serialized GreatHammer's
 * Attack, and an object on the TriggerInteraction layer gets a "Trig" message.
 */
using Assets.Scripts;
using UnityEngine;

public class GreatHammerBodyTrigger : MonoBehaviour
{
    [SerializeField]
    private GreatHammer _owner;

    private void OnTriggerEnter2D(Collider2D myTrigger)
    {

        if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
        {
            if ((bool)myTrigger.gameObject.GetComponent<Monster>())
            {
                _owner.Attack(myTrigger.gameObject.GetComponent<Monster>());
            }
        }
        else if (myTrigger.gameObject.layer == (int)Consts.Layers.TriggerInteraction)
        {
            myTrigger.gameObject.SendMessage("Trig");
        }
    }
}
