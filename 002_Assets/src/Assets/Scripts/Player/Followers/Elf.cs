/*
 * A jumping follower that, on reset, is placed at the fixed point (2, -3), not relative to the
 * player.
 */
using Assets.Scripts.Player.Characters;
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
	public class Elf : JumpingFollower
	{
		public override void ResetPosition()
		{
			base.ResetPosition();
			CachedTransform.position = new Vector3(2, -3, -0.0009f);
			}
	}
}
