/*
 * Plays every configured particle system when the assigned character dashes or casts the
 * MagicSpear spell. Both handlers listen to static CharacterController events, so they first
 * compare the sender with _characterController and ignore every other character.
 */
using UnityEngine;
// ReSharper disable UnusedMember.Local

namespace Assets.Scripts.Player.CharacterEffects
{
    public class ConfettiEffect : MonoBehaviour
    {
        #region Serialized Private Fields
        [SerializeField]
        private CharacterController _characterController;

        [SerializeField]
        private ParticleSystem[] _particleSystems;
        #endregion

        #region Unity Messages
        private void Awake()
        {
            // The events are static, so every instance hears every character's dash and spell; the
            // handlers do the filtering.
            CharacterController.Dashed += CharacterControllerOnDashed;
            CharacterController.SpellUsed += CharacterControllerOnSpellUsed;
        }

        private void OnDestroy()
        {
            // Unsubscribing here stops the static events from holding a reference to this
            // component after it is destroyed.
            CharacterController.Dashed -= CharacterControllerOnDashed;
            CharacterController.SpellUsed -= CharacterControllerOnSpellUsed;
        }
        #endregion

        #region Private Methods
        private void CharacterControllerOnDashed(CharacterController characterController)
        {
            if (characterController != _characterController)
            {
                return;
            }

            foreach (var particleSystem in _particleSystems)
            {
                particleSystem.Play();
            }
        }

        private void CharacterControllerOnSpellUsed(CharacterController characterController, Scroll spell)
        {
            // Casts of any other spell type produce no confetti, even from the assigned character.
            if (characterController != _characterController || spell.SpellType != Spells.SpellType.MagicSpear)
            {
                return;
            }

            foreach (var particleSystem in _particleSystems)
            {
                particleSystem.Play();
            }
        }
        #endregion
    }
}
