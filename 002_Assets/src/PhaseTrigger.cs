using Assets.Scripts;
using UnityEngine;

public class PhaseTrigger : MonoBehaviour {

	public GameController GameController;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Phase 2 is set only while the player stays in the trigger during a tower jump.
	/// </summary>
	void OnTriggerStay2D(Collider2D myTrigger)
	{
		if (myTrigger.gameObject.layer == (int)Layer.Player && GameController.TowerJump) 
		{
			GameController.Phase = 2;
		}
	}
}
