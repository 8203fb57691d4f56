/*
 * Removes its game object two seconds after it starts.
 */
using UnityEngine;

public class SmokeScript : MonoBehaviour
{
	
	void Start ()
	{
        Destroy(gameObject, 2);
	}
	
	void Update ()
	{
	
	}
}
