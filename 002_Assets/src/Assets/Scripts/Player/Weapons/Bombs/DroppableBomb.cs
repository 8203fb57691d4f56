/*
 * A bomb released with no push of its own, so it just falls. On Start it plays its AudioSource
 * clip once unless sounds are off, and it adds day-night sprite handling.
 */
using Assets.Scripts.Enviroment;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons.Bombs
{
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(AudioSource))]
    public sealed class DroppableBomb : BombProjectile
    {
        private void Start()
        {
            AudioSource audioSource = GetComponent<AudioSource>();
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                audioSource.PlayOneShot(audioSource.clip);
            }
            gameObject.AddComponent<DayNightSpritesController>();
        }
    }
}
