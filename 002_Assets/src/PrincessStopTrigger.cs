/*
 * Handles the player's first arrival: the player stops walking, and either the princess is marked
 * saved or the linked object is removed and the game starts. Then the big chest opens and the
 * trigger disables itself.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using UnityEngine;

public class PrincessStopTrigger : MonoBehaviour
{
	private bool _isTriggered;
	[SerializeField]
	private LevelBlock LevelBlock;
	[SerializeField]
	private GirlScript Princess;
    [SerializeField]
    private GameObject _obj;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void OnTriggerEnter2D(Collider2D myTrigger)
	{
		if (_isTriggered)
		{
			return;
		}
		
		if(myTrigger.gameObject.layer == (int)Layer.Player)
		{
            GameController.PlayerCharacter.StopWalking();
		    if (Princess != null) {
                Princess.Saved();
                if (GameController.Instance.PrincessSaved()) {
                    // TeleportHome is invoked by name two seconds later, only when PrincessSaved
                    // returns true.
                    Princess.Invoke("TeleportHome", 2);
                }
            }
            else if (_obj) {
                Destroy(_obj.gameObject);

                // Destroy takes effect at the end of the frame, so _obj's position is still
                // readable here.
                ParticlesManager.Instance.WhiteParticles(_obj.transform.position, 30);
                GameController.isGameStarted = true;
            }

            _isTriggered = true;

			LevelBlock.OpenBigChest();

			gameObject.SetActive(false);
		}
	}
}
