/*
 * Fires a follower projectile when the follower's owner dashes, with a cooldown counted in dashes
 * between shots. It reacts to the static CharacterController.Dashed event.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Followers.Behaviours
{
	[RequireComponent(typeof(Follower))]
	public class Shooter : MonoBehaviour
	{
		[SerializeField]
		private HeroFollowerProjectile _projectile;
		[SerializeField]
		private int _cooldown;
		[SerializeField]
		private Animator _weaponAnimator;

		private Follower _follower;
		/// <summary>
		/// Dashes left to skip before the next shot. It starts at zero, so the owner's first dash
		/// fires. With _cooldown 2, dashes 1 and 4 fire while dashes 2 and 3 only count down.
		/// </summary>
		private int _remainingDashes;


		void Awake()
		{
			_follower = GetComponent<Follower>();
			CharacterController.Dashed += CharacterControllerOnDashed;
		}

		void OnDestroy()
		{
			// Unsubscribing from the static event stops a destroyed shooter from being called on
			// later dashes.
			CharacterController.Dashed -= CharacterControllerOnDashed;
		}

		private void CharacterControllerOnDashed(CharacterController characterController)
		{
			// Dashes by any other character are ignored.
			if (characterController == _follower.Owner)
			{
				if (_remainingDashes > 0) --_remainingDashes;
				else
				{
					HeroFollowerProjectile projectile = Instantiate(_projectile);
					projectile.Initialize(_follower);
					_remainingDashes = _cooldown;
					if (_weaponAnimator != null) _weaponAnimator.Play("Attack");
				}
			}
		}
	}
}
