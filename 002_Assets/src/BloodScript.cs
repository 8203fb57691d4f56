/*
 * Drives one blood particle. Shot clears its velocity, picks a random lifetime and pushes it with
 * a random upward force. FixedUpdate moves it back to its starting position and deactivates it
 * once that lifetime passes.
 */
using UnityEngine;

public class BloodScript : MonoBehaviour {
	public float VertForce;
	public float LifeTime;
	float LifeTimer;
	public float MaxLifeTime;
	Vector3 _startPos;
	Transform _transform;
	Rigidbody2D _rigidbody;
	[SerializeField]
	private bool _isBloodCube;
	
	Vector3 _v2x = new Vector2(1f, 0);
	Vector3 _v2y = new Vector2(0, 1f);
	float _x;
	float _y;
	
	void Awake () {
	}
	// Use this for initialization
	void Start () {
		_transform = transform;
		_startPos = transform.position;
		_rigidbody = GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		LifeTimer += Time.deltaTime;
		
		if(LifeTimer > LifeTime)
		{
			ReturnToStar();
		}
	}

	public void Shot()
	{
		if (!_rigidbody) {
			_rigidbody = GetComponent<Rigidbody2D>();
		}
		_rigidbody.velocity *= 0;
		LifeTime = Random.Range(0.1f, MaxLifeTime);
		
		_x = 0;

		if(!_isBloodCube)
		{
			// Ordinary blood spreads both ways; for example, VertForce 5 gives x in [-5, 5]. Blood
			// cubes only go right, with x in [0, 5], and y always falls in [5, 10].
			_x = Random.Range(-VertForce, VertForce);
		}else{
			_x = Random.Range(0, VertForce);
		}
		_y = Random.Range(VertForce, VertForce*2);
		
		_rigidbody.AddForce(_v2x * _x + _v2y * _y);

	}

	void ReturnToStar()
	{
		_transform.position = _startPos;
		LifeTimer = 0;
		_rigidbody.velocity *= 0;
		gameObject.SetActive(false);
	}
}
