/*
 * Drives one level row of the tower screen. It loads the spells that its configured level offers
 * and shows a toggle, icon and info button for each, plus a build button with the level's star
 * price. Clicks and toggle changes go up to the owning TowerScreen, which changes game data and
 * then calls Refresh on every block, so Refresh only mirrors state into the UI. Initialize must
 * run before Refresh, because Refresh reads the spell array that Initialize fills.
 */
using System.Linq;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tower
{
    public class TowerLevelBlock : MonoBehaviour
    {
        [SerializeField]
        private int _level;

        [SerializeField]
        private ButtonComponent _buildButton;

        [SerializeField]
        private TextMeshProUGUI _priceLabel;

        [SerializeField]
        private ToggleComponent[] _spellToggles;

        [SerializeField]
        private Image[] _spellIcons;

        [SerializeField]
        private ButtonComponent[] _spellInfoButtons;

        private TowerScreen _towerScreen;
        private SpellsData.DictionaryElement[] _spells;
        /// <summary>
        /// Set while Refresh writes toggle values, so any Changed events those writes raise are not
        /// taken as player choices.
        /// </summary>
        private bool _isRefreshing;

        public int Level
        {
            get { return _level; }
        }

        public ButtonComponent BuildButton
        {
            get { return _buildButton; }
        }

        public void Initialize(TowerScreen towerScreen)
        {
            _towerScreen = towerScreen;
            _spells = SpellsData.GetTowerLevelSpellsData(_level).ToArray();
            _buildButton.Click += BuildButtonOnClick;

            for (var i = 0; i < _spellToggles.Length; i++)
            {
                // Toggles beyond the level's spell count are hidden. Spells beyond the toggle
                // count get no UI.
                var isUsed = i < _spells.Length;
                _spellToggles[i].gameObject.SetActive(isUsed);
                if (!isUsed)
                {
                    continue;
                }

                // Copied into a local so each lambda captures its own spell and not the shared
                // loop index.
                var spell = _spells[i];
                _spellToggles[i].State.Changed += flag => SpellToggleOnChanged(spell, flag);
                _spellIcons[i].sprite = spell.Value.Icon;
                _spellInfoButtons[i].Click += button => _towerScreen.ShowSpellInformation(spell);
            }
        }

        private void OnDestroy()
        {
            _buildButton.Click -= BuildButtonOnClick;
        }

        public void Refresh()
        {
            _isRefreshing = true;

            var price = GameData.Tower.GetLevelUpgradePrice(_level);
            _priceLabel.text = price.ToString();
            // The build button appears only on the level that is next to build, and is clickable
            // only with enough stars. For example, at CurrentLevel 2 only the block with _level 2
            // shows it. A level counts as built once CurrentLevel is past it.
            _buildButton.gameObject.SetActive(GameData.Tower.CurrentLevel == _level);
            _buildButton.IsInteractable = GameData.Resources.Stars >= price;

            var isBuilt = GameData.Tower.CurrentLevel > _level;
            for (var i = 0; i < _spellToggles.Length && i < _spells.Length; i++)
            {
                _spellToggles[i].State.Value = isBuilt && GameData.Tower.SelectedSpellType.Value == _spells[i].Key;
            }

            _isRefreshing = false;
        }

        private void BuildButtonOnClick(ButtonComponent buttonComponent)
        {
            _towerScreen.BuildLevel(_level);
        }

        private void SpellToggleOnChanged(SpellsData.DictionaryElement spell, bool flag)
        {
            if (_isRefreshing)
            {
                return;
            }

            if (flag)
            {
                _towerScreen.SelectSpell(spell);
            }
            else
            {
                _towerScreen.DeselectSpell(spell);
            }
        }
    }
}
