/*
 * An arrow that turns to face its flight direction until it sticks. On its first hit it lodges
 * either in an object on layer 8 or in a living monster's mouth, with physics and collider
 * switched off.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
	public class ElfArrow : HeroFollowerProjectile
	{
		private Vector2 _velocityVector;
		private bool _isHit;
		private bool _isStuck;

		void Update()
		{
			if (!_isStuck)
			{
				_velocityVector = _rigidBody.velocity;
				_velocityVector.Normalize();
				// The angle is acos of the normalized y velocity. Straight up gives 0 degrees;
				// straight sideways gives 90 degrees.
				_transform.localRotation = Quaternion.AngleAxis(Mathf.Acos(_velocityVector.y) * Mathf.Rad2Deg, Vector3.back);
			}
		}

		protected override void OnTriggerEnter2D(Collider2D myTrigger)
		{
			// _isHit limits the arrow to one hit, so later triggers are ignored.
			if (!_isHit)
			{
				if (myTrigger.gameObject.layer == 8)
				{
					_transform.parent = myTrigger.gameObject.transform;
					_rigidBody.simulated = false;
					_isStuck = true;
					_isHit = true;
					GetComponent<PolygonCollider2D>().enabled = false;
				}
				else
				if (myTrigger.gameObject.layer == 21 || myTrigger.gameObject.layer == 9)
				{
					Monster monster = myTrigger.gameObject.GetComponent<Monster>();
					if (monster == null || monster.IsDead)
						return;

					Attack(monster);
					_isHit = true;
					// A monster that has disappeared gets hit, but the arrow is not attached to it
					// and keeps flying.
					if(monster.IsDisappeared)
						return;
					if(_transform)
					{
						_isStuck = true;
						_transform.parent = monster.Mouth.transform;
						_rigidBody.simulated = false;
						GetComponent<PolygonCollider2D>().enabled = false;
					}
				}
			}
		}
	}
}
