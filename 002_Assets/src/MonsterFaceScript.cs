using UnityEngine;

public class MonsterFaceScript : MonoBehaviour {

	private void Start () {

		Destroy (gameObject, 5f);
		int _rot = Random.Range (-700, 700);
		GetComponent<Rigidbody2D>().AddTorque (_rot);
		int _vector = Random.Range (-600, 600);
		GetComponent<Rigidbody2D>().AddForce (new Vector2 (_vector, 200));

	}
	
	private void Update () {

	}
}
