/*
 * Gives this object's SpriteRenderer one randomly chosen sprite from Sprites, once at start.
 */
using UnityEngine;

public class BigEyes : MonoBehaviour {
    public Sprite[] Sprites;
    public Transform HeroTransfom;

	void Start () {
        GetComponent<SpriteRenderer>().sprite = Sprites[Random.Range(0, Sprites.Length)];
	}
	
	void Update () {
	
	}
}
