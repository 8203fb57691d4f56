/*
 * Plays a random idle animation on an island. After a random delay of 0.2 to 0.8 seconds, set on
 * enable and again in Start, Update picks one of two clips by coin flip, and sea islands use their
 * own clip names. OnEnable also moves the island back to the position captured in Awake.
 */
using UnityEngine;

public class IslandScript : MonoBehaviour
{
	private Animator _anim;
	private float _waitTimer;
	private Vector3 _startPos;
	[SerializeField]
	private bool _isSeaIsland;

	private void Awake()
	{
		_startPos = transform.localPosition;
	}

	// Use this for initialization
	void Start ()
	{
		_anim = GetComponent<Animator>();
		_waitTimer = Random.Range(0.2f, 0.8f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (_waitTimer > 0)
		{
			_waitTimer -= Time.deltaTime;
			if (_waitTimer <= 0)
			{
				int swinging;
				// Integer Random.Range excludes its upper bound, so this returns only 0 or 1, an
				// even split between the two clips.
				swinging = Random.Range(0, 2);
				if (swinging == 1)
				{
					if (!_isSeaIsland)
					{
						_anim.Play("SwingingUp");
					}
					else
					{
						_anim.Play ("SeaIslandUp");
					}
				}
				else
				{
					if (!_isSeaIsland)
					{
						_anim.Play("Swinging");	
					}
					else
					{
						_anim.Play ("SeaIslandDown");
					}
				}
			}
		}
	}

	void OnEnable()
	{
		transform.localPosition = _startPos;
		_waitTimer = Random.Range(0.2f, 0.8f);
	}
}
