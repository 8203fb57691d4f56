/*
 * Fills the spell information window from a spell entry and opens it. The damage shown is base ×
 * (1 + multiplier × power), so base 10 with multiplier 0.1 and power 3 shows 13. Numbers are
 * printed with at most one decimal.
 */
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tower
{
    public class TowerSpellInformationWindow : Window
    {
        [SerializeField]
        private Image _icon;

        [SerializeField]
        private TextMeshLocalizator _nameLocalizator;

        [SerializeField]
        private TextMeshProUGUI _damageLabel;

        [SerializeField]
        private TextMeshProUGUI _energyLabel;

        [SerializeField]
        private TextMeshProUGUI _castTimeLabel;

        public void Show(SpellsData.DictionaryElement spell)
        {
            _icon.sprite = spell.Value.Icon;
            _nameLocalizator.SetLocalizationKey(spell.Value.Name);
            _damageLabel.text = (spell.Value.Damage * (1 + GameSettings.PowerSpellDamageMultiplier * (int) GameData.Tower.Power)).ToString("0.#");
            _energyLabel.text = string.Format("{0}/{1}", spell.Value.EnergyConsumption, spell.Value.EnergyCapacity);
            _castTimeLabel.text = spell.Value.CastTime.ToString("0.#");
            Show();
        }
    }
}
