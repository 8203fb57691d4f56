using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	/// <summary>
	/// The monster is burnt to ashes.
	/// </summary>
	public class AshesDeathEffect : DeathEffect
	{
		[SerializeField] private int _count = 10;

		public override void Apply(GameObject source, DeathType deathType)
		{
			AshesPull.Spawn(_count, transform.position);
			Disappear();
		}
	}
}
