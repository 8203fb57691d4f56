/*
 * Remembers its local position on Awake and switches itself off in Start. It snaps back to that
 * position on every enable, and on every frame while ReturnTime is set.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
	private Transform _transform;

	

	public float Speed;

	public float Border;
	public GameObject Parent;
	public float MovDist;
	private Vector3 _startPos;

	public bool ReturnTime;

	private void Awake()
    {
        _transform = transform;
		_startPos = _transform.localPosition;
	}

    private void Start()
	{
		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (ReturnTime)
		{
			transform.localPosition = _startPos;
		}
	}

	private void OnEnable() {
        _transform.localPosition = _startPos;
    }
}
