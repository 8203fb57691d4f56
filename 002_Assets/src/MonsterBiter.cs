/*
 * Drives a biting monster's animator: keepers start in an opened idle pose, and KeeperClose plays
 * the close animation.
 */
using UnityEngine;

public class MonsterBiter : MonoBehaviour {

	private Animator _animator;
	[SerializeField] private BoxCollider2D _collider1;
	[SerializeField] private BoxCollider2D _collider2;
	[SerializeField] private PolygonCollider2D _deatTrigger;
	[SerializeField] private bool _isKeeper;

	private void Start () {
		_animator = GetComponent<Animator> ();
		if(_isKeeper) {
			_animator.Play ("IdleOpened");
		}
	}
	
	private void Update () {
	
	}

	/// <summary>
	/// Returns the monster to Idle and disables both colliders and the death trigger so it no
	/// longer touches anything.
	/// </summary>
	public void Death() {
		_animator.Play ("Idle");
		_collider1.enabled = false;
		_collider2.enabled = false;
		_deatTrigger.enabled = false;
	}
	public void KeeperClose() {
		_animator.Play ("Close");
	}

}
