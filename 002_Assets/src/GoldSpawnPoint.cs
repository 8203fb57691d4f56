/*
 * Unity component that only stores one GameObject reference; its Start and Update methods are
 * empty.
 */
using UnityEngine;

public class GoldSpawnPoint : MonoBehaviour {

    /// <summary>
    /// Public fields like this one can be assigned in the Unity inspector.
    /// </summary>
    public GameObject FlGold; 

	void Start () {
	
	}
	
	void Update () {
	
	}
}
