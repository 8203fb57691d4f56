/*
 * Shows a particle effect only while one chosen character is alive, and lengthens the particles'
 * start lifetime each time that character kills a monster.
 */
using UnityEngine;
// ReSharper disable UnusedMember.Local

namespace Assets.Scripts.Player.CharacterEffects
{
    public class DarkKnightEffect : MonoBehaviour
    {
        #region Serialized Private Fields
        [SerializeField]
        private CharacterController _characterController;

        [SerializeField]
        private ParticleSystem _particleSystem;

        [SerializeField]
        private float _killMultiplier;
        #endregion

        #region Private Fields
        private ParticleSystem.MainModule _mainModule;
        #endregion

        #region Unity Messages
        private void Awake()
        {
            // These events are static, so the handlers hear every character and monster and filter
            // by the serialized controller; deactivating this object does not unsubscribe them, so
            // a revive can switch it back on.
            CharacterController.Revived += CharacterControllerOnRevived;
            CharacterController.Died += CharacterControllerOnDied;
            Monster.Died += MonsterOnDied;
            _mainModule = _particleSystem.main;
        }

        private void OnDestroy()
        {
            CharacterController.Revived -= CharacterControllerOnRevived;
            CharacterController.Died -= CharacterControllerOnDied;
            // Unsubscribing keeps the static events from calling into a destroyed component.
            Monster.Died -= MonsterOnDied;
        }
        #endregion

        #region Private Methods
        private void CharacterControllerOnRevived(CharacterController characterController)
        {
            if (characterController != _characterController)
            {
                return;
            }

            gameObject.SetActive(true);
        }

        private void CharacterControllerOnDied(CharacterController characterController)
        {
            if (characterController != _characterController)
            {
                return;
            }

            gameObject.SetActive(false);
        }

        private void MonsterOnDied(Monster monster, GameObject killer, DeathType deathType)
        {
            if (killer == _characterController.gameObject)
            {
                // Each kill adds the multiplier to the current constant lifetime: 1 with a
                // multiplier of 0.5 becomes 1.5, then 2.
                _mainModule.startLifetime = _mainModule.startLifetime.constant + _killMultiplier;
            }
        }
        #endregion
    }
}
