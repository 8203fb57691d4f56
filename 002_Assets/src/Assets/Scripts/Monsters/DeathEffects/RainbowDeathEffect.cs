using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	/// <summary>
	/// The monster vanishes in a burst of the hero's own particles (rainbow, hearts, bats, steam...).
	/// </summary>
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
