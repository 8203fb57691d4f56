/*
 * A projectile that is pushed once on Start with a random rightward and upward force. It destroys
 * itself after LifeTime seconds.
 */
using UnityEngine;

public class GuardArrow : MonoBehaviour
{
    private Vector3 _startPos;      // Spawning position.
    private Transform _transform;   // My transform.
    public float VertForce;
    private Rigidbody2D _rigidbody;

    public float LifeTime;
    private float LifeTimer;

    void Start()
    {
        _transform = transform;
        _startPos = transform.position;

		// With VertForce 100, the horizontal force is 100 to 300 and the vertical force is 100 to
		// 150.
		var tempHor = Random.Range(VertForce, VertForce * 3);
		var tempVer = Random.Range(VertForce, VertForce * 1.5f);
		GetComponent<Rigidbody2D>().AddForce(new Vector2(tempHor, tempVer));
    }

    void Update()
    {
    }

	void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the timer counts
        // physics time.
        LifeTimer += Time.deltaTime;

        if (LifeTimer > LifeTime)
        {
            Destroy(gameObject);
        }
    }
}
