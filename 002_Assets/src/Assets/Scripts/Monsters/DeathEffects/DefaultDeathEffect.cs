/*
 * Knocks a dead monster away from its killer instead of removing it: the body gets a push and a
 * spin, and its box collider becomes a trigger.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public class DefaultDeathEffect : DeathEffect
	{
		[SerializeField] private Vector2 _knockForce = new Vector2(400f, 600f);
		[SerializeField] private float _torque = 200f;

		public override void Apply(GameObject source, DeathType deathType)
		{
			Monster.FrontHit();

			// Pushes left (-1) when the source is to the right; otherwise, including a null
			// source, pushes right. Example: source at x 5 and monster at 3 give force (-400, 600)
			// and torque +200.
			var direction = source != null && source.transform.position.x > transform.position.x ? -1f : 1f;
			var rigidbody = GetComponent<Rigidbody2D>();
			if (rigidbody != null)
			{
				rigidbody.fixedAngle = false;
				rigidbody.velocity = Vector2.zero;
				rigidbody.AddForce(new Vector2(_knockForce.x * direction, _knockForce.y));
				rigidbody.AddTorque(-_torque * direction);
			}

			var collider = GetComponent<BoxCollider2D>();
			if (collider != null)
			{
				collider.isTrigger = true;
			}
		}
	}
}
