/*
 * Death effect that spawns _count ashes from AshesPull at the monster, then hides it through
 * PoolDeathEffect.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public class AshesDeathEffect : PoolDeathEffect
	{
		[SerializeField] private int _count = 10;

		protected override void Spawn(Vector3 position)
		{
			AshesPull.Spawn(_count, position);
		}
	}
}
