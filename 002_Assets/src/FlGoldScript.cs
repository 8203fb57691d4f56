/*
 * When a collider on the Player layer touches it, it spawns a non-pooled Coin at its own position,
 * which launches itself, and then destroys itself.
 */
using Assets.Scripts;
using UnityEngine;

public class FlGoldScript : MonoBehaviour
{
    #region Variables

    public CoinScript Coin;

    #endregion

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
            Instantiate(Coin, gameObject.transform.position, Quaternion.identity);
            Destroy(this.gameObject);
        }
    }
}
