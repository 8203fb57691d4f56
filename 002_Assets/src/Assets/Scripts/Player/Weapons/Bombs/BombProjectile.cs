/*
 * Base for bombs that stick to the first monster they touch and blow up on a timer. SetupExplosion
 * queues all timed steps at once: hide at _timeout, explosions at _timeout plus each offset,
 * removal at _lifetime.
 */
using UnityEngine;

namespace Assets.Scripts.Player.Weapons.Bombs
{
    public abstract class BombProjectile : MonoBehaviour
    {
        [SerializeField]
        private Transform _transform;
        [SerializeField]
        private Explosion _explosionPrefab;
        [SerializeField]
        private Vector3 _detonationOffset;
        [SerializeField]
        private float _lifetime;
        [SerializeField]
        private float _timeout;

        public void SetupExplosion(CharacterController characterController, float[] explostionOffsets)
        {
            Extentions.MonoSingleton<Services.CoroutinesHolder>.Instance.AfterSeconds(_timeout, () =>
            {
                GetComponent<SpriteRenderer>().enabled = false;
                GetComponent<BoxCollider2D>().enabled = false;
            });
            Extentions.MonoSingleton<Services.CoroutinesHolder>.Instance.AfterSeconds(_lifetime, () =>
            {
                Destroy(gameObject);
            });

            // Each offset yields one explosion: with _timeout 2 and offsets {0, 0.3} they spawn at
            // 2.0 and 2.3 seconds, each at the bomb's current position plus _detonationOffset.
            foreach (var explostionTimeOffset in explostionOffsets)
            {
                Extentions.MonoSingleton<Services.CoroutinesHolder>.Instance.AfterSeconds(_timeout + explostionTimeOffset, () =>
                {
                    // Skips the explosion when the thrower's controller has been destroyed, since
                    // Source is taken from its game object.
                    if (characterController == null)
                    {
                        return;
                    }
                    Explosion explosion = Instantiate(_explosionPrefab, _transform.position + _detonationOffset, Quaternion.identity);

                    if (explosion != null)
                    {
                        explosion.Source = characterController.gameObject;
                    }
                });
            }
        }

        private void OnTriggerEnter2D(Collider2D myTrigger)
        {
            if ((myTrigger.gameObject.layer == (int) Consts.Layers.TriggerLayerIndex) ||
                (myTrigger.gameObject.layer == (int) Consts.Layers.ProjectileLayerIndex))
            {
                // Disabling the collider makes the bomb attach only once; parenting and a
                // kinematic body then carry it along with the monster.
                GetComponent<BoxCollider2D>().enabled = false;
                _transform.parent = myTrigger.gameObject.transform;
                GetComponent<Rigidbody2D>().velocity *= 0;
                GetComponent<Rigidbody2D>().isKinematic = true;
            }
        }
    }
}
