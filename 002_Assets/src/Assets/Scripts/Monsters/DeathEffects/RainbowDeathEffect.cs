/*
 * Fires _count particles through ParticlesManager.Shot at the monster, then hides and destroys it.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public class RainbowDeathEffect : DeathEffect
	{
		[SerializeField] private int _count = 30;

		public override void Apply(GameObject source, DeathType deathType)
		{
			ParticlesManager.Instance.Shot(transform.position, _count);
			Disappear();
		}
	}
}
