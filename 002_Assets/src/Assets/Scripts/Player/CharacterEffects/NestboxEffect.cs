/*
 * Each time the assigned character is bumped, a NestboxBird clone spawns at this object's position
 * and is handed the character through Initialize. Bumps of other characters are ignored.
 */
using Assets.Scripts.HeroEffects;
using UnityEngine;
// ReSharper disable UnusedMember.Local

namespace Assets.Scripts.Player.CharacterEffects
{
    public class NestboxEffect : MonoBehaviour
    {
        #region Serialized Private Fields
        [SerializeField]
        private CharacterController _characterController;

        [SerializeField]
        private NestboxBird _nestboxBird;
        #endregion

        #region Unity Messages
        private void Awake()
        {
            // A missing prefab is only logged; Awake still subscribes to the bump event.
            if (_nestboxBird == null)
            {
                Debug.LogError("Nextbox bird not set!");
            }

            CharacterController.Bumped += OnCharacterBumped;
        }


        private void OnDestroy()
        {
            CharacterController.Bumped -= OnCharacterBumped;
        }
        #endregion

        #region Private Methods
        private void OnCharacterBumped(CharacterController characterController)
        {
            if (characterController != _characterController)
            {
                return;
            }

            // The bird spawns at this effect's transform, not at the character's. Initialize runs
            // on the clone right after Instantiate, after its Awake but before its Start.
            Instantiate(_nestboxBird, transform.position, Quaternion.identity)
                .Initialize(_characterController);
        }
        #endregion
    }
}
