/*
 * Wizard projectile using the base follower projectile behaviour unchanged.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
    public class WizardProjectile : HeroFollowerProjectile
    {
    }
}
