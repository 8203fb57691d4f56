using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	/// <summary>
	/// The monster bursts into bubbles.
	/// </summary>
	public class BubbleDeathEffect : DeathEffect
	{
		[SerializeField] private int _count = 8;

		public override void Apply(GameObject source, DeathType deathType)
		{
			BubblesPull.Spawn(_count, transform.position);
			Disappear();
		}
	}
}
