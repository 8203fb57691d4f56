/*
 * Snaps the object back to its Awake local position each time it is enabled.
 */
using UnityEngine;

public class IslandHorizontalMovementScript : MonoBehaviour
{
	public Vector3 _startPos;


	private void Awake()
	{
		_startPos = transform.localPosition;
	}

	private void Start()
	{
	}
	private void Update()
	{
	}


	private void OnEnable()
	{
		transform.localPosition = _startPos;
	}
}
