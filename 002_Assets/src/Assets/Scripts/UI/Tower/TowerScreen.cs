/*
 * Runs the tower screen. It initializes every TowerLevelBlock under its container, spends stars to
 * build the next level, buy or select spells and raise tower power. After each change it calls
 * Refresh to push the new state into all blocks and its own power labels. Star changes made
 * elsewhere also refresh it while it is active.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Player.Spells;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tower
{
    public class TowerScreen : Window
    {
        [SerializeField]
        private Transform _levelBlocksContainer;

        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private ButtonComponent _upgradePowerButton;

        [SerializeField]
        private TextMeshProUGUI _powerLabel;

        [SerializeField]
        private TextMeshProUGUI _powerPriceLabel;

        private TowerLevelBlock[] _levelBlocks;

        private static bool CanUpgradePower
        {
            // Power can be raised only once at least one tower level is built and the stars cover
            // the current price.
            get { return GameData.Tower.CurrentLevel > 0 && GameData.Resources.Stars >= GameData.Tower.PowerUpgradePrice; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Passing true includes inactive children, so hidden level blocks are initialized too.
            _levelBlocks = _levelBlocksContainer.GetComponentsInChildren<TowerLevelBlock>(true);
            foreach (var levelBlock in _levelBlocks)
            {
                levelBlock.Initialize(this);
            }

            _upgradePowerButton.Click += UpgradePowerButtonOnClick;
            GameData.Resources.Stars.Changed += StarsOnChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _upgradePowerButton.Click -= UpgradePowerButtonOnClick;
            GameData.Resources.Stars.Changed -= StarsOnChanged;
        }

        public override void Show()
        {
            base.Show();
            Refresh();
            CenterOnLevel(Mathf.Min(GameData.Tower.CurrentLevel, GameData.Tower.MaxLevel - 1));
        }

        public void CenterOnLevel(int level)
        {
            // Maps level 0 to the bottom (0) and MaxLevel - 1 to the top (1). With MaxLevel 11,
            // level 5 gives 0.5, and Clamp01 holds out-of-range levels at the ends.
            _scrollRect.verticalNormalizedPosition = Mathf.Clamp01(level / (float) (GameData.Tower.MaxLevel - 1));
        }

        public void BuildLevel(int level)
        {
            var price = GameData.Tower.GetLevelUpgradePrice(level);
            // The level check runs first, so stars are spent only for the level next in line. A
            // click on any other level does nothing.
            if (level == GameData.Tower.CurrentLevel && TrySpendStars(price))
            {
                GameData.Tower.CurrentLevel.Value += 1;
                MonoSingleton<GameController>.Instance.HeroTower.UpgradeTower();
                Refresh();
            }
        }

        public void SelectSpell(SpellsData.DictionaryElement spell)
        {
            var isAcquired = GameData.Tower.GetSpellAcquisitionState(spell.Key);
            // A spell needs CurrentLevel above its LevelAvailability. An owned spell is selected
            // for free, otherwise its price is spent. Because of short-circuiting, stars are taken
            // only when the level check passes and the spell is not yet owned.
            if (GameData.Tower.CurrentLevel > spell.Value.LevelAvailability && (isAcquired || TrySpendStars(spell.Value.Price)))
            {
                if (!isAcquired)
                {
                    GameData.Tower.SetSpellAcquisitionState(spell.Key, true);
                }

                GameData.Tower.SelectedSpellType.Value = spell.Key;
            }

            // Refresh runs even when selection failed, so a toggle the player just switched on is
            // turned back off.
            Refresh();
        }

        public void DeselectSpell(SpellsData.DictionaryElement spell)
        {
            if (GameData.Tower.SelectedSpellType.Value == spell.Key)
            {
                // The selection is cleared only if it is this spell, so switching off some other
                // toggle leaves the current selection alone.
                GameData.Tower.SelectedSpellType.Value = null;
            }

            Refresh();
        }

        public void ShowSpellInformation(SpellsData.DictionaryElement spell)
        {
            MonoSingleton<GameController>.Instance.UIController.TowerSpellInformationWindow.Show(spell);
        }

        private void UpgradePowerButtonOnClick(ButtonComponent buttonComponent)
        {
            if (CanUpgradePower)
            {
                GameData.Resources.Stars.Value -= GameData.Tower.PowerUpgradePrice;
                GameData.Tower.Power = GameData.Tower.Power + 1;
                Refresh();
                MonoSingleton<GameController>.Instance.UIController.TowerPowerUpgradeNotification.Show(GameData.Tower.Power);
            }
        }

        private static bool TrySpendStars(int price)
        {
            if (GameData.Resources.Stars < price)
            {
                return false;
            }

            GameData.Resources.Stars.Value -= price;
            return true;
        }

        private void StarsOnChanged(Extentions.SecureTypes.SecureInt32 stars)
        {
            if (gameObject.activeInHierarchy)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            foreach (var levelBlock in _levelBlocks)
            {
                levelBlock.Refresh();
            }

            _powerLabel.text = ((int) GameData.Tower.Power).ToString();
            _powerPriceLabel.text = GameData.Tower.PowerUpgradePrice.ToString();
            _upgradePowerButton.IsInteractable = CanUpgradePower;
        }
    }
}
