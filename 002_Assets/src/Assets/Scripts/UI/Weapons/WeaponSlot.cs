/*
 * One palette button that mirrors a Weapon's Level and IsActive and raises Selected with the
 * weapon's type when clicked. SetData rebinds the slot: it moves the change subscriptions from the
 * old weapon to the new one and redraws at once. OnDestroy removes those subscriptions so a
 * destroyed slot gets no further updates.
 */
using System;
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Weapons;
using TMPro;
#pragma warning disable 649
using UnityEngine;

using UnityEngine.UI;

namespace Assets.Scripts.UI.Weapons
{
    public class WeaponSlot : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _level;
        [SerializeField] private Image _selectionFrame;
        [SerializeField] private Button _button;

        /// <summary>
        /// This is the selection frame's alpha while the weapon is not active; _disabledIconAlpha
        /// is the icon's alpha at level 0.
        /// </summary>
        [SerializeField] private float _disabledFrameAlpha;
        [SerializeField] private float _disabledIconAlpha;

        private Weapon _weapon;

        public event Action<WeaponType> Selected;

        #region MonoBehaviour lifecycle

        private void Awake()
        {
            _button.onClick.AddListener(OnWeaponSlotSelected);
        }

        private void OnDestroy()
        {
            _button.onClick.RemoveListener(OnWeaponSlotSelected);

            if (_weapon != null)
            {
                _weapon.Level.Changed -= LevelOnChanged;
                _weapon.IsActive.Changed -= IsActiveOnChanged;
            }
        }

        #endregion

        private void OnWeaponSlotSelected()
        {
            // The palette calls SetData before it subscribes to Selected, so a weapon is bound by
            // the time a click is forwarded.
            Selected.SafeInvoke(_weapon.Type);
        }

        public void SetData(Weapon weapon)
        {
            if (_weapon != null)
            {
                _weapon.Level.Changed -= LevelOnChanged;
                _weapon.IsActive.Changed -= IsActiveOnChanged;
            }

            _weapon = weapon;

            if (weapon != null)
            {
                _icon.sprite = weapon.WeaponPaletteIcon;
                weapon.Level.Changed += LevelOnChanged;
                weapon.IsActive.Changed += IsActiveOnChanged;
                // These handlers are called directly so the view matches the new weapon at once,
                // without waiting for a change event.
                LevelOnChanged(weapon.Level);
                IsActiveOnChanged(weapon.IsActive);
            }
        }
        
        /// <summary>
        /// The frame is at full alpha only while the weapon is active. The icon is at full alpha
        /// and the level label is shown only above level 0. The button is clickable only when the
        /// level is above 0 and the weapon is not already active. For example, level 2 and inactive
        /// gives a faded frame, a full icon, the label "2" and a clickable button; level 0 gives a
        /// faded icon, a hidden label and no click.
        /// </summary>
        private void UpdateView()
        {
            _selectionFrame.SetAlpha(!_weapon.IsActive
                                         ? _disabledFrameAlpha
                                         : 1f);

            _icon.SetAlpha(_weapon.Level == 0
                               ? _disabledIconAlpha
                               : 1f);

            _level.gameObject.SetActive(_weapon.Level > 0);
            _level.text = _weapon.Level.Value.ToString();

            _button.interactable = !_weapon.IsActive.Value && _weapon.Level > 0;
        }

        /// <summary>
        /// Both change handlers ignore the passed value and redraw from the bound weapon.
        /// </summary>
        private void LevelOnChanged(int level)
        {
            UpdateView();
        }

        private void IsActiveOnChanged(bool flag)
        {
            UpdateView();
        }
    }
}
#pragma warning restore 649
