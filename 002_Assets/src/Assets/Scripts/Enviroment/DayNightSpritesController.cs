/*
 * Gathers the sprite renderers, particle systems and trail renderers under this object, inactive
 * ones included, skipping those tagged "IgnoreDayCycle", and registers them with
 * DayNightController while enabled. Disabling unregisters them again. SeekNewChilds registers only
 * components not already held, so children added later are picked up without duplicates.
 */
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Enviroment {
    public sealed class DayNightSpritesController : MonoBehaviour {
        private SpriteRenderer[] _sprites;
        private ParticleSystem[] _particleSystems;
        private TrailRenderer[] _trailRenderers;

        void OnEnable()
        {
            _sprites = GetComponentsInChildren<SpriteRenderer>(true).Where(s => s.gameObject.tag != "IgnoreDayCycle").ToArray();
            _particleSystems = GetComponentsInChildren<ParticleSystem>(true).Where(ps => ps.gameObject.tag != "IgnoreDayCycle").ToArray();
            _trailRenderers = GetComponentsInChildren<TrailRenderer>(true).Where(tr => tr.gameObject.tag != "IgnoreDayCycle").ToArray();

            DayNightController.AddTintableSpriteRenderers(_sprites);
            DayNightController.AddTintableParticleSystems(_particleSystems);
            DayNightController.AddTrailRenderers(_trailRenderers);
        }

        void OnDisable()
        {
            // Removal uses the cached arrays, which also hold anything appended by SeekNewChilds,
            // so it mirrors everything that was added.
            DayNightController.RemoveTintableSpriteRenderers(_sprites);
            DayNightController.RemoveTintableParticleSystems(_particleSystems);
            DayNightController.RemoveTrailRenderers(_trailRenderers);
        }

        public void SeekNewChilds()
        {
            // Expects OnEnable to have filled the arrays first. Example: with 3 cached sprites and
            // 5 found, only the 2 uncached ones are registered.
            SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true).Where(s => s.gameObject.tag != "IgnoreDayCycle" && !_sprites.Contains(s)).ToArray();
            if (sprites.Length > 0) {
                DayNightController.AddTintableSpriteRenderers(sprites);
                // Appending keeps the cache complete, so a later OnDisable also removes these.
                _sprites = _sprites.Concat(sprites).ToArray();
            }

            ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>(true).Where(p => p.gameObject.tag != "IgnoreDayCycle" && !_particleSystems.Contains(p)).ToArray();
            if (ps.Length > 0) {
                DayNightController.AddTintableParticleSystems(ps);
                _particleSystems = _particleSystems.Concat(ps).ToArray();
            }

            TrailRenderer[] tr = GetComponentsInChildren<TrailRenderer>(true).Where(t => t.gameObject.tag != "IgnoreDayCycle" && !_trailRenderers.Contains(t)).ToArray();
            if (tr.Length > 0) {
                DayNightController.AddTrailRenderers(tr);
                _trailRenderers = _trailRenderers.Concat(tr).ToArray();
            }
        }
    }
}
