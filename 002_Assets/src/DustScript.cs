/*
 * At Start, a dust particle gets a random sideways force of -300 to 300 and an upward force of
 * VertForce to twice VertForce. It is destroyed after a random 0.2 to 0.5 seconds, which replaces
 * any serialized LifeTime.
 */
using UnityEngine;

public class DustScript : MonoBehaviour {

	public float VertForce;
	public float LifeTime;
	float LifeTimer;

	// Используется для инициализации
	void Start () 
	{
		LifeTime = Random.Range(0.2f,0.5f);
		float hor=Random.Range(-300,300);
		float ver=Random.Range(VertForce,VertForce*2);
		GetComponent<Rigidbody2D>().AddForce(new Vector2(hor,ver));
	}
	// Update вызывается один раз за кадр
	void Update ()
	{
		LifeTimer+=Time.deltaTime;
		if (LifeTimer>LifeTime) Destroy(gameObject);
	}
}
