/*
 * Records a block's local position and rotation on Awake, so that ReturnToStart can put the block
 * back there later.
 */
using UnityEngine;

public class BridgeBlockScript : MonoBehaviour
{
	public Vector3 _startPos;
	private Quaternion _startRotation;

	private void Awake()
	{
		_startPos = transform.localPosition;
		_startRotation = transform.localRotation;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void ReturnToStart()
	{
		transform.localPosition = _startPos;
		transform.localRotation = _startRotation;
	}
}
