/*
 * Forwards this renderer's visibility changes to the owning Monster's BecameVisible and
 * BecameInvisible.
 */
using UnityEngine;

public class MonsterBodyScript : MonoBehaviour {

	[SerializeField] private Monster _owner;

	private void OnBecameVisible () {
		_owner.BecameVisible();
	}
	
	private void OnBecameInvisible () {
		_owner.BecameInvisible();
	}
}
