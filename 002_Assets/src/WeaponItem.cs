/*
 * A pickup whose sprite changes every 0.8 seconds to a random entry from _weaponSprites; each call
 * to ChangeSprite schedules the next one through Invoke.
 */
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using System;

public class WeaponItem : MonoBehaviour 
{
	[SerializeField]
	private string[] _weapons;
	[SerializeField]
	private Sprite[] _weaponSprites;
	// Use this for initialization
	void Start () 
	{
		ChangeSprite();
	}
	private void ChangeSprite()
	{
		
		// With integer bounds, Range excludes the upper bound, so the index runs from 0 to Length
		// - 1.
		GetComponent<SpriteRenderer>().sprite=(_weaponSprites[UnityEngine.Random.Range(0, _weaponSprites.Length)]);
		Invoke("ChangeSprite", 0.8f);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	void OnTriggerEnter2D(Collider2D coll) 
	{
		if (coll.gameObject.layer == (int)Layer.Player)   // spears
		{
			return;
		}
	}
}
