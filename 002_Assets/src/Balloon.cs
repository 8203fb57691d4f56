/*
 * Hands its night-only sprite renderers to DayNightController while it exists, and withdraws them
 * when destroyed.
 */
using UnityEngine;
using Assets.Scripts.Extentions;

public class Balloon : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] _nightSprites;

    private void Awake()
    {
        DayNightController.AddNightBaloonsSpriteRenderers(_nightSprites);
    }

    private void OnDestroy()
    {
        DayNightController.RemoveNightBaloonsSpriteRenderers(_nightSprites);
    }
}
