/*
 * A window that writes the given power into its TextMeshPro label and then opens through the base
 * Show.
 */
using Assets.Scripts.UI.Components;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Tower
{
    public class TowerPowerUpgradeNotification : Window
    {
        [SerializeField]
        private TextMeshProUGUI _powerLabel;

        public void Show(int power)
        {
            _powerLabel.text = power.ToString();
            Show();
        }
    }
}
