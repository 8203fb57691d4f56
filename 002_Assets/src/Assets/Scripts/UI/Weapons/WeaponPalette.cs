/*
 * Shows one slot for each weapon of a WeaponsController whose type is not None, and passes a slot
 * click to that controller's TakeWeapon. Initialize builds the slot list, and it has to run before
 * Show, Hide or OnDestroy use that list. The slots stay hidden until the player has had a weapon.
 * Opening a chest sets GameData.HadWeapon and reveals them. A round start shows them only if that
 * flag is set, and a round finish hides them.
 */
using System.Collections.Generic;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Weapons;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI.Weapons
{
    public class WeaponPalette : MonoSingleton<WeaponPalette> {
        #pragma warning disable 649
        [SerializeField] private WeaponSlot _weaponSlotPrefab;
        #pragma warning restore 649
        private List<WeaponSlot> _weaponSlots;

        private WeaponsController _weaponsController;

        private void Start() {
            GameController.RoundStarted += Show;
            GameController.RoundFinished += Hide;
            ChestScript.Opened += ChestScriptOnOpened;
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            foreach (var slot in Instance._weaponSlots) {
                slot.Selected -= SlotOnSelected;
            }
            GameController.RoundStarted -= Show;
            GameController.RoundFinished -= Hide;
            ChestScript.Opened -= ChestScriptOnOpened;
        }

        private void Show() {
            if(!GameData.HadWeapon)
                return;
            foreach (var slot in _weaponSlots) {
                slot.gameObject.SetActive(true);
            }
        }

        public void Hide() {
            foreach (var slot in _weaponSlots) {
                slot.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only the first chest opening changes anything; once HadWeapon is set, later openings
        /// leave the palette as it is.
        /// </summary>
        private void ChestScriptOnOpened(ChestScript chest, CharacterController character, WeaponType weaponType) {
            if (!GameData.HadWeapon) {
                GameData.HadWeapon = true;
                Show();
            }
        }

        /// <summary>
        /// Earlier slots are unhooked and destroyed first, so calling this again with a new
        /// controller leaves no stale slots or duplicate handlers. Weapons of type None get no
        /// slot.
        /// </summary>
        public static void Initialize(WeaponsController weaponsController) {
            if (Instance._weaponSlots != null) {
                foreach (var weaponSlot in Instance._weaponSlots) {
                    weaponSlot.Selected -= SlotOnSelected;
                    Destroy(weaponSlot.gameObject);
                }
            }
            Instance._weaponSlots = new List<WeaponSlot>();
            foreach (Weapon weapon in weaponsController) {
                if(weapon.Type == WeaponType.None)
                    continue;
                WeaponSlot weaponSlot = Instantiate(Instance._weaponSlotPrefab);
                weaponSlot.transform.SetParent(Instance.transform, false);
                weaponSlot.SetData(weapon);
                weaponSlot.Selected += SlotOnSelected;
                Instance._weaponSlots.Add(weaponSlot);
            }
            Instance._weaponsController = weaponsController;
            // The palette is hidden unless a game is running and a weapon has already been held.
            // For example, a started game where no chest has been opened stays hidden.
            if (!GameController.isGameStarted || !GameData.HadWeapon) {
                Instance.Hide();
            }
        }

        /// <summary>
        /// This is static so the static Initialize can subscribe it. It always acts on the
        /// controller stored by the most recent Initialize.
        /// </summary>
        private static void SlotOnSelected(WeaponType weaponType) {
            Instance._weaponsController.TakeWeapon(weaponType);
        }
    }
}
