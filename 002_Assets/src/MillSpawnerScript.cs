using UnityEngine;

public class MillSpawnerScript : MonoBehaviour
{
	public GameObject SpawnRef;
	public GameObject SpawnObject;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// Instantiates only on the first enable. Later enables reuse the same object and re-parent it.
	/// </summary>
	void OnEnable()
	{
		if (SpawnObject == null)
		{
			SpawnObject = Instantiate(SpawnRef, transform.position, Quaternion.identity);
		}

		SpawnObject.transform.parent = transform;
	}
}
