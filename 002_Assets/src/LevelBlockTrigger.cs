using Assets.Scripts;
using Assets.Scripts.Extentions;
using UnityEngine;

public class LevelBlockTrigger : MonoBehaviour
{
	public LevelBlock LevelBlock;
	public bool SwitchExitPoints;
	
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
		if(myTrigger.gameObject.layer == (int)Layer.Player)
		{
		    // The swap happens at most once per trigger cycle. Later entries hit the early return
		    // in SwitchExitPoints.
		    if (SwitchExitPoints) {
		        LevelBlock.SwitchExitPoints();
            }
            LevelBlock.BlockSet();
		}
	}
}
