/*
 * Follower that, each Update after the base one, checks its distance to the owner: beyond
 * _maxDistance it teleports above the owner while following, otherwise it deactivates itself.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Followers
{
    public abstract class TeleportingFollower : Follower
    {
        [SerializeField]
        private float _maxDistance;
        [SerializeField]
        private GameObject _flash;
        [SerializeField]
        private ParticleSystem _whiteParticles;

        protected override void Update()
        {
            base.Update();

            // Without an owner the distance check is skipped and an error is logged every frame.
            if (Owner == null)
            {
                Debug.LogError("Owner is not set for follower!");
                return;
            }            

            if ((CachedTransform.position - Owner.CachedTransform.position).magnitude > _maxDistance)
            {
                if (IsFollowing)
                {
                    Teleportation();
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        protected virtual void Teleportation()
        {
            // Lands three units above the owner, stops movement, then plays the flash animation
            // and particles; both serialized references must be assigned.
            CachedTransform.position = Owner.CachedTransform.position + new Vector3(0, 3, 0);

            IsStopped = true;

            _flash.GetComponent<Animator>().Play("Flash");

            _whiteParticles.Play();
        }
    }
}
