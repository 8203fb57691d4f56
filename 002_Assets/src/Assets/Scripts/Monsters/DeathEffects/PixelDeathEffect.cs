/*
 * Death effect that spawns _count yellow cubes from YellowCubePull at the monster, then hides it.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public class PixelDeathEffect : PoolDeathEffect
	{
		[SerializeField] private int _count = 10;

		protected override void Spawn(Vector3 position)
		{
			YellowCubePull.Spawn(_count, position);
		}
	}
}
