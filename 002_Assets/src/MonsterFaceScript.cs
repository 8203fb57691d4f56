/*
 * Flings the object with random spin, random sideways push and a fixed upward force, then destroys
 * it five seconds later.
 */
using UnityEngine;

public class MonsterFaceScript : MonoBehaviour {

	private void Start () {

		Destroy (gameObject, 5f);
		int torque = Random.Range (-700, 700);
		GetComponent<Rigidbody2D>().AddTorque (torque);
		int horizontalForce = Random.Range (-600, 600);
		GetComponent<Rigidbody2D>().AddForce (new Vector2 (horizontalForce, 200));

	}
	
	private void Update () {

	}
}
