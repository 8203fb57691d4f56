/*
 * Holds a Connection object and destroys its own game object when Destr is called.
 */
using UnityEngine;

public class TowerBlock : MonoBehaviour
{
	public  GameObject Connection;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Destr()
	{
		Destroy(gameObject);
	}
}
