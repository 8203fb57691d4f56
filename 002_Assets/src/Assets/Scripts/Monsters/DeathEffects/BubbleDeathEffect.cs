/*
 * Death effect that spawns _count bubbles from BubblesPull at the monster, then hides it.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public class BubbleDeathEffect : PoolDeathEffect
	{
		[SerializeField] private int _count = 8;

		protected override void Spawn(Vector3 position)
		{
			BubblesPull.Spawn(_count, position);
		}
	}
}
