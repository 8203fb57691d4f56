/*
 * After the base reset, Fay is placed three units right of and above the player character, at a
 * fixed z.
 */
using Assets.Scripts.Player.Characters;
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
	public class Fay : TeleportingFollower
	{
		public override void ResetPosition()
		{
			base.ResetPosition();
			Vector3 p = GameController.PlayerCharacter.transform.position;
			CachedTransform.position = new Vector3(p.x + 3, p.y + 3, -0.0009f);
		}
	}
}
