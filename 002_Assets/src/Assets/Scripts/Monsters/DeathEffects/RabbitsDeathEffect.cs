using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	/// <summary>
	/// The monster bursts into rabbits.
	/// </summary>
	public class RabbitsDeathEffect : DeathEffect
	{
		[SerializeField] private int _count = 3;

		public override void Apply(GameObject source, DeathType deathType)
		{
			RabbitPullScript.Spawn(_count, transform.position);
			Disappear();
		}
	}
}
