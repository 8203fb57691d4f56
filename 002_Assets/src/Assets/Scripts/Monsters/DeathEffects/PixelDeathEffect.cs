using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	/// <summary>
	/// The monster falls apart into yellow pixels.
	/// </summary>
	public class PixelDeathEffect : DeathEffect
	{
		[SerializeField] private int _count = 10;

		public override void Apply(GameObject source, DeathType deathType)
		{
			YellowCubePull.Spawn(_count, transform.position);
			Disappear();
		}
	}
}
