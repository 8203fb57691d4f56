/*
 * On entering this weapon's trigger, the player is sent DeathAhead and TNT is sent Detonate, each
 * with a hit sound unless sounds are turned off.
 */
using Assets.Scripts;
using UnityEngine;

public class MonsterWeapon : MonoBehaviour
{
    public AudioClip HitSound;
    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (myTrigger.gameObject.layer == (int)Layer.Player)
        {
            myTrigger.gameObject.SendMessage("DeathAhead");
            if (!Assets.Scripts.Services.GameData.Settings.IsSoundsTurnedOff)
            {
                GetComponent<AudioSource>().PlayOneShot(HitSound);
            }
        }
        // This check is separate from the player check, so an object that meets both conditions
        // gets both messages.
        if (myTrigger.gameObject.tag == "Tnt")
        {
            myTrigger.gameObject.SendMessage("Detonate");
            if (!Assets.Scripts.Services.GameData.Settings.IsSoundsTurnedOff)
            {
                GetComponent<AudioSource>().PlayOneShot(HitSound);
            }
        }
    }
}
