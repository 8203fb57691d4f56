/*
 * A follower projectile that adds nothing to FollowerProjectile's behavior.
 */
using UnityEngine;
using Assets.Scripts.Extentions;

public class StormButterflyProjectile : FollowerProjectile
{
}
