/*
 * A follower that drops bombs on monsters it touches, limited by a charge count and a minimum
 * interval between drops. Charges start full in Awake. Each drop spends one charge, and each dash
 * by the owner refills charges. The charge indicator is shown only while a drop is possible. It is
 * refreshed after a drop, after a refill, and again once the drop interval ends.
 */
using System.Collections;
using Assets.Scripts.Player.Characters;
using Assets.Scripts.Player.Weapons.Bombs;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Followers.Behaviours
{
	public class AirBaloon : TeleportingFollower
	{
		[SerializeField]
		private DroppableBomb _droppableBomb;
		[SerializeField]
		private int _maxChargesCount;
		[SerializeField]
		private int _restorableChargesCount;
		[SerializeField]
		private float _bombDropThreshold;
		[SerializeField]
		private GameObject _chargeVisualization;

		private int _currentChargesCount;
		private float _nextBombDropTime;
		private IEnumerator _coroutinePointer;

		private bool CanBomb => _currentChargesCount > 0 && _nextBombDropTime < Time.time;

		
		protected override void Awake()
		{
			base.Awake();

			_currentChargesCount = _maxChargesCount;
			CharacterController.Dashed += CharacterControllerOnDashed;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			CharacterController.Dashed -= CharacterControllerOnDashed;
			
			CoroutinesHolder.Stop(ref _coroutinePointer);
		}

		private void UpdateChargeVisualization() => _chargeVisualization.SetActive(CanBomb);

		private void CharacterControllerOnDashed(CharacterController characterController)
		{
			if (characterController == Owner && Owner != null)
			{
				// The refill is capped at the maximum. For example, with max 3, restore 2 and 2
				// charges left, the count becomes min(3, 4) = 3.
				_currentChargesCount = Mathf.Min(_maxChargesCount, _currentChargesCount + _restorableChargesCount);
				UpdateChargeVisualization();
			}
		}

		public override void ResetPosition()
		{
			base.ResetPosition();
			Vector3 p = GameController.PlayerCharacter.transform.position;
			// Places the balloon 4 units right of and 4 units above the player, with z fixed at
			// -0.0009.
			CachedTransform.position = new Vector3(p.x + 4, p.y + 4, -0.0009f);
		}

		/// <summary>
		/// Unlike the base Attack, this plays no hit sound and deals no damage directly. It
		/// instantiates a copy of the bomb at the balloon's position instead.
		/// </summary>
		public override void Attack(Monster monster)
		{
			DroppableBomb bomb = Instantiate(_droppableBomb, CachedTransform.position, Quaternion.identity);
			if (bomb != null)
			{
				bomb.SetupExplosion(Owner, new[] { 0f });
				_nextBombDropTime = Time.time + _bombDropThreshold;
				--_currentChargesCount;
				UpdateChargeVisualization();
				// Runs the indicator check again once the interval has passed, because CanBomb
				// becomes true with no other event to trigger a refresh.
				CoroutinesHolder.AfterSeconds(ref _coroutinePointer, _bombDropThreshold, UpdateChargeVisualization);
			}
		}

		void ProcessCollider(Collider2D coll)
		{
			if (!CanBomb)
				return;

			if (coll.gameObject.layer == 21 || coll.gameObject.layer == 9)
			{
				Monster monster = coll.gameObject.GetComponent<Monster>();
				if (monster != null && !monster.IsDead)
					Attack(monster);
			}
		}
		
		void OnTriggerEnter2D(Collider2D coll)
		{
			ProcessCollider(coll);
		}

		/// <summary>
		/// Handling Stay as well as Enter means a monster that stays inside the trigger is bombed
		/// again as soon as the interval ends and a charge remains.
		/// </summary>
		void OnTriggerStay2D(Collider2D coll)
		{
			ProcessCollider(coll);
		}
	}
}
