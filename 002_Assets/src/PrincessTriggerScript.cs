/*
 * One-shot trigger: on the player's first entry it calls FollowerSaving and deactivates itself.
 * _isTriggered blocks any repeat while the object is still active.
 */
using Assets.Scripts;
using Assets.Scripts.Extentions;
using UnityEngine;

public class PrincessTriggerScript : MonoBehaviour
{
	private bool _isTriggered;
    [SerializeField]
    private LevelBlock LevelBlock;
	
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
            GameController.Instance.FollowerSaving();

			_isTriggered = true;
			
			gameObject.SetActive(false);
		}
	}

}
