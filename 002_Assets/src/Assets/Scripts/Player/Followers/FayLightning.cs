/*
 * A projectile type with no code of its own, so it only inherits HeroFollowerProjectile.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
	public class FayLightning : HeroFollowerProjectile
	{
	}
}
