/*
 * Jumping follower whose reset, after the base reset, places it at a fixed world position.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
    public class Wizard : JumpingFollower
    {
        public override void ResetPosition()
        {
            base.ResetPosition();
            CachedTransform.position = new Vector3(0.5f, -3, -0.0009f);
        }
    }
}
