/*
 * Runs a looping day cycle and tints registered renderers to match. Each frame it sums the day
 * parts' lengths, advances a wrapping clock and finds the part the clock is in. It then blends
 * from that part's color toward the next part's color along a separate curve for each kind of
 * target. Colors and registries are static, so objects register through static methods without a
 * reference to the controller.
 */
using System.Collections.Generic;
using Assets.Scripts.Enviroment;
using UnityEngine;

public class DayNightController : MonoBehaviour
{
    [SerializeField] private DayData _dayData;
    [SerializeField] private float _startTime;

    private static readonly Tintables<SpriteRenderer> _spriteRenderers = new Tintables<SpriteRenderer>(TintSprite);
    private static readonly Tintables<ParticleSystem> _particleSystems = new Tintables<ParticleSystem>(TintParticleSystem);
    private static readonly Tintables<TrailRenderer> _trailRenderers = new Tintables<TrailRenderer>(TintTrail);
    private static readonly Tintables<SpriteRenderer> _nightBaloonsSpriteRenderers = new Tintables<SpriteRenderer>(TintNightBaloon);

    private static Color _spritesColor = Color.white;
    private static Color _particlesColor = Color.white;
    private static Color _trailsColor = Color.white;

    private float _time;

    public static void AddTintableSpriteRenderers(SpriteRenderer[] spriteRenderers)
    {
        _spriteRenderers.Add(spriteRenderers);
    }

    public static void RemoveTintableSpriteRenderers(SpriteRenderer[] spriteRenderers)
    {
        _spriteRenderers.Remove(spriteRenderers);
    }

    public static void AddTintableParticleSystems(ParticleSystem[] particleSystems)
    {
        _particleSystems.Add(particleSystems);
    }

    public static void RemoveTintableParticleSystems(ParticleSystem[] particleSystems)
    {
        _particleSystems.Remove(particleSystems);
    }

    public static void AddTrailRenderers(TrailRenderer[] trailRenderers)
    {
        _trailRenderers.Add(trailRenderers);
    }

    public static void RemoveTrailRenderers(TrailRenderer[] trailRenderers)
    {
        _trailRenderers.Remove(trailRenderers);
    }

    public static void AddNightBaloonsSpriteRenderers(SpriteRenderer[] spriteRenderers)
    {
        _nightBaloonsSpriteRenderers.Add(spriteRenderers);
    }

    public static void RemoveNightBaloonsSpriteRenderers(SpriteRenderer[] spriteRenderers)
    {
        _nightBaloonsSpriteRenderers.Remove(spriteRenderers);
    }

    private void Awake()
    {
        _time = _startTime;
    }

    private void Update()
    {
        var dayParts = _dayData.DayPartDescriptions;
        var dayLength = 0f;
        foreach (var dayPart in dayParts)
        {
            dayLength += dayPart.Length;
        }

        // Wraps the clock into one day. With parts of 10, 5 and 15 seconds the day is 30, so 29.9
        // plus 0.2 becomes 0.1.
        _time = (_time + Time.deltaTime) % dayLength;

        var index = 0;
        var partStart = 0f;
        // Walks past each part whose end the clock has reached, stopping at the last part so any
        // remaining time belongs to it. With parts 10, 5, 15 and a clock of 12, index ends at 1
        // with partStart 10.
        while (index < dayParts.Length - 1 && _time >= partStart + dayParts[index].Length)
        {
            partStart += dayParts[index].Length;
            index++;
        }

        var current = dayParts[index];
        // The last part blends toward the first, which closes the loop.
        var next = dayParts[(index + 1) % dayParts.Length];
        // A zero-length part counts as finished, which also avoids a division by zero.
        var progress = current.Length > 0f ? (_time - partStart) / current.Length : 1f;

        _spritesColor = Color.Lerp(current.SpritesColor, next.SpritesColor, current.ColorEffectCurve.Evaluate(progress));
        // Particles and trails blend the same sprite colors and differ only in their curves.
        _particlesColor = Color.Lerp(current.SpritesColor, next.SpritesColor, current.ParticlesEffectCurve.Evaluate(progress));
        _trailsColor = Color.Lerp(current.SpritesColor, next.SpritesColor, current.TrailEffectCurve.Evaluate(progress));

        _spriteRenderers.TintAll();
        _particleSystems.TintAll();
        _trailRenderers.TintAll();
        _nightBaloonsSpriteRenderers.TintAll();
    }

    private static void TintSprite(SpriteRenderer spriteRenderer)
    {
        spriteRenderer.color = _spritesColor;
    }

    private static void TintParticleSystem(ParticleSystem particleSystem)
    {
        var main = particleSystem.main;
        main.startColor = _particlesColor;
    }

    private static void TintTrail(TrailRenderer trailRenderer)
    {
        // Only the RGB is replaced, so each trail keeps its own start and end alpha.
        trailRenderer.startColor = new Color(_trailsColor.r, _trailsColor.g, _trailsColor.b, trailRenderer.startColor.a);
        trailRenderer.endColor = new Color(_trailsColor.r, _trailsColor.g, _trailsColor.b, trailRenderer.endColor.a);
    }

    private static void TintNightBaloon(SpriteRenderer spriteRenderer)
    {
        var color = spriteRenderer.color;
        // Balloon opacity is one minus the average brightness of the sprite color. White gives 0,
        // and (0.2, 0.2, 0.5) gives 0.7.
        color.a = 1f - (_spritesColor.r + _spritesColor.g + _spritesColor.b) / 3f;
        spriteRenderer.color = color;
    }

    private class Tintables<T> where T : Object
    {
        private readonly List<T> _items = new List<T>();
        private readonly System.Action<T> _tint;

        public Tintables(System.Action<T> tint)
        {
            _tint = tint;
        }

        public void Add(T[] items)
        {
            // New items are tinted at once, so they take the current color before the next Update.
            _items.AddRange(items);
            foreach (var item in items)
            {
                _tint(item);
            }
        }

        public void Remove(T[] items)
        {
            foreach (var item in items)
            {
                _items.Remove(item);
            }
        }

        public void TintAll()
        {
            foreach (var item in _items)
            {
                // Unity's null test skips destroyed objects that were never removed, which stay in
                // the list.
                if (item != null)
                {
                    _tint(item);
                }
            }
        }
    }
}
