/*
 * Turns a dead monster into a gift box in place: stops its animator, swaps in the big or small box
 * sprite and plays the flash. Unlike Disappear, nothing is destroyed or disabled.
 */
using UnityEngine;

namespace Assets.Scripts.Monsters.DeathEffects
{
	public class GiftDeathEffect : DeathEffect
	{
		public override void Apply(GameObject source, DeathType deathType)
		{
			var monster = Monster;
			monster.IsDisappeared = true;

			var animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.enabled = false;
			}

			if (monster.SpriteRenderer != null)
			{
				monster.SpriteRenderer.sprite = monster.IsBig ? MonstersData.BigGiftBoxSprite : MonstersData.GiftBoxSprite;
			}

			if (monster.FlashAnimator != null)
			{
				monster.FlashAnimator.Play("Flash");
			}
		}
	}
}
