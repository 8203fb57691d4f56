/*
 * The base for companion characters. Each starts disabled and stopped, and waits for a round
 * start. Then only the follower whose type equals the selected follower type moves out: it is
 * enabled, takes the player character as Owner and starts listening to dashes. Subclasses override
 * Update, ResetPosition, Attack and the dash handler, and call the base versions where they rely
 * on this state.
 */
using Assets.Scripts.Enviroment;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
	public abstract class Follower : MonoBehaviour
	{
		[SerializeField]
		private FollowerType _followerType;
		[SerializeField]
		private float _damage;
		[SerializeField]
		protected AudioClip _hitSound;

		protected AudioSource _audioSource;

		public CharacterController Owner { get; private set; }
		public Transform CachedTransform { get; private set; }
		protected bool IsFollowing { get; private set; }

		public bool IsStopped { get; set; }
		public FollowerType FollowerType { get { return _followerType; } }

		
		protected virtual void Awake()
		{
			gameObject.AddComponent<DayNightSpritesController>();
			IsStopped = true;
			CachedTransform = GetComponent<Transform>();
			_audioSource = GetComponent<AudioSource>();
			GameController.RoundStarted += GameControllerOnRoundStarted;
			// Disabling the component keeps Update from running until MoveOut enables it.
			enabled = false;
		}

		protected virtual void Update()
		{
		}
		
		protected virtual void OnDestroy()
		{
			// Removing a handler that was never added has no effect, so a follower that never
			// moved out can still be destroyed without error.
			CharacterController.Dashed -= CharacterControllerOnDashed;
			GameController.RoundStarted -= GameControllerOnRoundStarted;
		}

		private void GameControllerOnRoundStarted()
		{
			// Compared on every round start, so only the currently selected type's follower
			// activates.
			if (GameData.Followers.SelectedFollowerType.Value == FollowerType)
				MoveOut();
		}
		
		public virtual void ResetPosition()
		{
		}
		
		public virtual void MoveOut()
		{
			enabled = true;
			Owner = GameController.PlayerCharacter;
			CharacterController.Dashed += CharacterControllerOnDashed;
			IsFollowing = true;
			IsStopped = false;
		}


		#region Attack
		protected virtual void CharacterControllerOnDashed(CharacterController characterController)
		{
			// Dashes by other characters are ignored. A dash by the owner clears IsStopped again,
			// but only after MoveOut has set IsFollowing.
			if (characterController == Owner && Owner != null)
				if (IsFollowing)
					IsStopped = false;
		}
		
		/// <summary>
		/// Plays the hit sound unless sounds are off, damages the monster only if it exists and is
		/// alive, and shakes the camera either way.
		/// </summary>
		public virtual void Attack(Monster monster)
		{
			if (GameData.Settings.IsSoundsTurnedOff == false)
				_audioSource.PlayOneShot(_hitSound);
			if (monster != null && !monster.IsDead)
				monster.ReceiveDamage(gameObject, WeaponType.None, _damage);
			CameraScript.Shake();
		}
		#endregion
	}
}
