/*
 * Speeds up the level while the player overlaps this trigger by scaling the level controller's
 * DistDelta.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using UnityEngine;

public class ForVisibleTrigger : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D myTrigger)
    {
        if (myTrigger.gameObject.layer == (int)Layer.Player)
        {
            // Multiplying here and dividing on exit restores the value once the player leaves.
            MonoSingleton<LevelController>.Instance.DistDelta *= 1.5f;
        }
    }
    void OnTriggerExit2D(Collider2D myTrigger)
    {
        if (myTrigger.gameObject.layer == (int)Layer.Player)
        {
            MonoSingleton<LevelController>.Instance.DistDelta /= 1.5f;
        }
    }

}
