/*
 * Base for monster death visuals: each subclass's Apply decides what happens. Disappear hides the
 * Monster on the same object, disables its 2D colliders, stops its body and destroys the object
 * after a delay.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public abstract class DeathEffect : MonoBehaviour
	{
		public abstract void Apply(GameObject source, DeathType deathType);

		protected Monster Monster
		{
			// Looked up on every access, so the GameObject needs a Monster component.
			get { return GetComponent<Monster>(); }
		}

		protected void Disappear(float destroyDelay = 2f)
		{
			var monster = Monster;
			monster.IsDisappeared = true;
			if (monster.SpriteRenderer != null)
			{
				monster.SpriteRenderer.enabled = false;
			}

			foreach (var collider in GetComponents<Collider2D>())
			{
				collider.enabled = false;
			}

			var rigidbody = GetComponent<Rigidbody2D>();
			if (rigidbody != null)
			{
				rigidbody.velocity = Vector2.zero;
				rigidbody.isKinematic = true;
			}

			// The default delay of 2 seconds leaves time for effects spawned in Apply.
			Destroy(gameObject, destroyDelay);
		}
	}
}
