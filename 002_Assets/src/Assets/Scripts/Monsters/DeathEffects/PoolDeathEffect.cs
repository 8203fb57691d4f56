/*
 * Shared flow for pooled-particle deaths: Spawn at the monster's position first, then Disappear
 * hides and destroys it.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public abstract class PoolDeathEffect : DeathEffect
	{
		public override void Apply(GameObject source, DeathType deathType)
		{
			Spawn(transform.position);
			Disappear();
		}

		protected abstract void Spawn(Vector3 position);
	}
}
