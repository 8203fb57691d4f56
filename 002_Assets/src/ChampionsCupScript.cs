/*
 * Destroys its own game object on the first physics step after Player is missing or destroyed.
 */
using UnityEngine;

public class ChampionsCupScript : MonoBehaviour
{
    public CharacterController Player;

	void Start ()
	{
	
	}

    void FixedUpdate()
    {
        if (!Player)
        {
            Destroy(gameObject);
        }
    }
}
