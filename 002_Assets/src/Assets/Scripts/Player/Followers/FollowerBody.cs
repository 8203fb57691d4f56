/*
 * Passes trigger contacts with a Monster on layer 21 or 9 to the owning Follower's Attack, handing
 * it that Monster.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
    public class FollowerBody : MonoBehaviour
    {
        [SerializeField] private Follower _owner;

        void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
                if (myTrigger.gameObject.GetComponent<Monster>())
                {
                    _owner.Attack(myTrigger.gameObject.GetComponent<Monster>());
                }
        }
    }
}
