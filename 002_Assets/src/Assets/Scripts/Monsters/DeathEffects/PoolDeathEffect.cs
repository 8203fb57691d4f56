using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	/// <summary>
	/// The monster bursts into pieces taken from a pool: they are spawned where it stood and its body vanishes.
	/// </summary>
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
