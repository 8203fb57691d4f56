/*
 * A bomb thrown by a single force applied at Start. It plays its launch sound unless sounds are
 * off and adds day-night sprite handling, leaving sticking and detonation to BombProjectile.
 */
using Assets.Scripts.Enviroment;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.Player.Weapons.Bombs
{
    [RequireComponent(typeof(Rigidbody2D))]
    public sealed class ThrowableBomb : BombProjectile
    {
        [SerializeField]
        private Vector2 _applicableForce;
        [SerializeField]
        private AudioSource _audioSource;

        private void Start()
        {
            GetComponent<Rigidbody2D>().AddForce(_applicableForce);
            if (!GameData.Settings.IsSoundsTurnedOff)
            {
                _audioSource.Play();
            }
            gameObject.AddComponent<DayNightSpritesController>();
        }
    }
}
