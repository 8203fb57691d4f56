using System.Collections.Generic;
using Assets.Scripts.Enviroment;
using UnityEngine;

// Day and night: goes round the day parts of DayData and tints every registered sprite, particle system and trail
// with the colour of the time of day; the balloons' night sprites light up as it gets dark.
public class DayNightController : MonoBehaviour
{
    [SerializeField] private DayData _dayData;
    [SerializeField] private float _startTime;

    private static readonly List<SpriteRenderer> _spriteRenderers = new List<SpriteRenderer>();
    private static readonly List<ParticleSystem> _particleSystems = new List<ParticleSystem>();
    private static readonly List<TrailRenderer> _trailRenderers = new List<TrailRenderer>();
    private static readonly List<SpriteRenderer> _nightBaloonsSpriteRenderers = new List<SpriteRenderer>();

    private static Color _spritesColor = Color.white;
    private static Color _particlesColor = Color.white;
    private static Color _trailsColor = Color.white;

    private float _time;

    public static void AddTintableSpriteRenderers(SpriteRenderer[] spriteRenderers)
    {
        _spriteRenderers.AddRange(spriteRenderers);
        foreach (var spriteRenderer in spriteRenderers)
        {
            spriteRenderer.color = _spritesColor;
        }
    }

    public static void RemoveTintableSpriteRenderers(SpriteRenderer[] spriteRenderers)
    {
        foreach (var spriteRenderer in spriteRenderers)
        {
            _spriteRenderers.Remove(spriteRenderer);
        }
    }

    public static void AddTintableParticleSystems(ParticleSystem[] particleSystems)
    {
        _particleSystems.AddRange(particleSystems);
        foreach (var particleSystem in particleSystems)
        {
            TintParticleSystem(particleSystem);
        }
    }

    public static void RemoveTintableParticleSystems(ParticleSystem[] particleSystems)
    {
        foreach (var particleSystem in particleSystems)
        {
            _particleSystems.Remove(particleSystem);
        }
    }

    public static void AddTrailRenderers(TrailRenderer[] trailRenderers)
    {
        _trailRenderers.AddRange(trailRenderers);
        foreach (var trailRenderer in trailRenderers)
        {
            TintTrail(trailRenderer);
        }
    }

    public static void RemoveTrailRenderers(TrailRenderer[] trailRenderers)
    {
        foreach (var trailRenderer in trailRenderers)
        {
            _trailRenderers.Remove(trailRenderer);
        }
    }

    public static void AddNightBaloonsSpriteRenderers(SpriteRenderer[] spriteRenderers)
    {
        _nightBaloonsSpriteRenderers.AddRange(spriteRenderers);
        foreach (var spriteRenderer in spriteRenderers)
        {
            TintNightBaloon(spriteRenderer);
        }
    }

    public static void RemoveNightBaloonsSpriteRenderers(SpriteRenderer[] spriteRenderers)
    {
        foreach (var spriteRenderer in spriteRenderers)
        {
            _nightBaloonsSpriteRenderers.Remove(spriteRenderer);
        }
    }

    private void Awake()
    {
        _time = _startTime;
    }

    private void Update()
    {
        var dayParts = _dayData.DayPartDescriptions;
        if (dayParts == null || dayParts.Length == 0)
        {
            return;
        }

        var dayLength = 0f;
        foreach (var dayPart in dayParts)
        {
            dayLength += dayPart.Length;
        }

        if (dayLength <= 0f)
        {
            return;
        }

        _time = (_time + Time.deltaTime) % dayLength;

        var index = 0;
        var partStart = 0f;
        while (index < dayParts.Length - 1 && _time >= partStart + dayParts[index].Length)
        {
            partStart += dayParts[index].Length;
            index++;
        }

        var current = dayParts[index];
        var next = dayParts[(index + 1) % dayParts.Length];
        var progress = current.Length > 0f ? (_time - partStart) / current.Length : 1f;

        _spritesColor = Color.Lerp(current.SpritesColor, next.SpritesColor, current.ColorEffectCurve.Evaluate(progress));
        _particlesColor = Color.Lerp(current.SpritesColor, next.SpritesColor, current.ParticlesEffectCurve.Evaluate(progress));
        _trailsColor = Color.Lerp(current.SpritesColor, next.SpritesColor, current.TrailEffectCurve.Evaluate(progress));

        foreach (var spriteRenderer in _spriteRenderers)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.color = _spritesColor;
            }
        }

        foreach (var particleSystem in _particleSystems)
        {
            if (particleSystem != null)
            {
                TintParticleSystem(particleSystem);
            }
        }

        foreach (var trailRenderer in _trailRenderers)
        {
            if (trailRenderer != null)
            {
                TintTrail(trailRenderer);
            }
        }

        foreach (var spriteRenderer in _nightBaloonsSpriteRenderers)
        {
            if (spriteRenderer != null)
            {
                TintNightBaloon(spriteRenderer);
            }
        }
    }

    private static void TintParticleSystem(ParticleSystem particleSystem)
    {
        var main = particleSystem.main;
        main.startColor = _particlesColor;
    }

    private static void TintTrail(TrailRenderer trailRenderer)
    {
        trailRenderer.startColor = new Color(_trailsColor.r, _trailsColor.g, _trailsColor.b, trailRenderer.startColor.a);
        trailRenderer.endColor = new Color(_trailsColor.r, _trailsColor.g, _trailsColor.b, trailRenderer.endColor.a);
    }

    private static void TintNightBaloon(SpriteRenderer spriteRenderer)
    {
        var color = spriteRenderer.color;
        color.a = 1f - (_spritesColor.r + _spritesColor.g + _spritesColor.b) / 3f;
        spriteRenderer.color = color;
    }
}
