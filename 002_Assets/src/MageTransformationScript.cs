/*
 * On a 2D collision with a Monster-tagged object, sends it TurnToSheep.
 */
using UnityEngine;

public class MageTransformationScript : MonoBehaviour
{
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "Monster")
		{
			coll.gameObject.SendMessage("TurnToSheep");
		}
	}
}
