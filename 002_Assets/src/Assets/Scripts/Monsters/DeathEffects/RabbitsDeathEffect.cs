/*
 * Death effect that spawns _count rabbits from RabbitPullScript at the monster, then hides it.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public class RabbitsDeathEffect : PoolDeathEffect
	{
		[SerializeField] private int _count = 3;

		protected override void Spawn(Vector3 position)
		{
			RabbitPullScript.Spawn(_count, position);
		}
	}
}
