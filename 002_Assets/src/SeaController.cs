/*
 * Makes the sea follow the level controller horizontally. Each frame it copies the controller's x
 * position and keeps its own y and z, so the controller must exist by Start.
 */
using Assets.Scripts.Extentions;
using UnityEngine;

public class SeaController : MonoBehaviour
{
    private Transform _transform;
    private Transform _levelControllerTransform;
    private Vector3 _v3x = new Vector3(1,0,0);
    private Vector3 _v3y = new Vector3(0, 1, 0);
    private Vector3 _v3z = new Vector3(0, 0, 1);

	// Use this for initialization
	void Start ()
	{
		_transform = GetComponent<Transform>();

	    _levelControllerTransform = LevelController.Instance.CachedTransform;
	}
	
	// Update is called once per frame
	void Update () {
		_transform.position = _v3x * _levelControllerTransform.position.x + _v3y * _transform.position.y + _v3z * _transform.position.z;
	}
}
