/*
 * Whenever the assigned character opens a chest, three kitten copies spawn scattered around that
 * chest. It subscribes to the static ChestScript.Opened event in Awake, unsubscribes in OnDestroy,
 * and ignores chests opened by other characters.
 */
using Assets.Scripts.Player.Weapons;
using UnityEngine;
// ReSharper disable UnusedMember.Local

namespace Assets.Scripts.Player.CharacterEffects
{
    public class KittenEffect : MonoBehaviour
    {
        #region Serialized Private Fields
        [SerializeField]
        private CharacterController _characterController;

        [SerializeField]
        private KittenScript _kitten;
        #endregion

        #region Unity Messages
        private void Awake()
        {
            ChestScript.Opened += ChestOnOpened;
        }

        private void OnDestroy()
        {
            ChestScript.Opened -= ChestOnOpened;
        }
        #endregion

        #region Private Methods
        private void ChestOnOpened(ChestScript chest, CharacterController characterController, WeaponType weaponType)
        {
            if (characterController != _characterController)
            {
                return;
            }

            // The kitten count is fixed at three per chest.
            for (var i = 0; i < 3; i++)
            {
                // Each clone is offset up to 0.7 units in x and y and keeps the chest's z. It gets
                // no parent, so it outlives this effect.
                Instantiate(_kitten,
                    chest.transform.position + new Vector3(Random.Range(-0.7f, 0.7f), Random.Range(-0.7f, 0.7f), 0),
                    Quaternion.identity);
            }
        }
        #endregion
    }
}
