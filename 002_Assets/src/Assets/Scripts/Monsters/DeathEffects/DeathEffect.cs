using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	/// <summary>
	/// What becomes of a monster's body when it dies; Monster picks one by the hero's helmet.
	/// </summary>
	public abstract class DeathEffect : MonoBehaviour
	{
		public abstract void Apply(GameObject source, DeathType deathType);

		protected Monster Monster
		{
			get { return GetComponent<Monster>(); }
		}

		/// <summary>
		/// The body vanishes (turned into something else): it is hidden, stops colliding and is destroyed a little later.
		/// </summary>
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

			Destroy(gameObject, destroyDelay);
		}
	}
}
