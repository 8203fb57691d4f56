/*
 * Spawns _count blood blocks at the monster and as many blood cubes through ParticlesManager, then
 * hides the monster.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public class BloodbathDeathEffect : DeathEffect
	{
		[SerializeField] private int _count = 12;

		public override void Apply(GameObject source, DeathType deathType)
		{
			BloodBlockPull.BloodSpawn(_count, transform.position);
			ParticlesManager.Instance.BloodCubes(_count);
			Disappear();
		}
	}
}
