/*
 * A window offering three ways to refill energy: a rewarded ad with a cooldown, and two crown
 * purchases of different size. OnEnable fills the labels and subscribes to the static
 * AdManager.AdFinished event and the three button clicks, and OnDisable removes those handlers and
 * hides the currency panel. Each frame, Update sets the ad button's look and interactivity from
 * GameData.NextRestoreEnergyAdTime and ad readiness. A click on the ad button starts the cooldown,
 * but energy is added only when AdFinished later reports this window's ad tag.
 */
using System;
using UnityEngine;
using Assets.Scripts.UI.Components;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using Assets.Scripts.Extentions;
using TMPro;

namespace Assets.Scripts.UI.Windows
{
    public class RestoreEnergyWindow : Window
    {
        [Header("AdRestore")]
        [SerializeField] private ButtonComponent _adRestoreButton = null;
        /// <summary>
        /// Energy granted per finished ad, shown with a leading '+' on enable.
        /// </summary>
        [SerializeField] private int _adRestoreEnergyCount = 0;
        [SerializeField] private TextMeshProUGUI _adRestoreEnergyCountLabel = null;
        [SerializeField] private GameObject _adAvailableBackground = null;
        [SerializeField] private GameObject _adUnavailableBackground = null;
        [SerializeField] private TextMeshProUGUI _adTimer = null;
        /// <summary>
        /// Format string that receives whole minutes as argument 0 and the leftover seconds as
        /// argument 1.
        /// </summary>
        [SerializeField] private string _adTimerFormat;

        [Header("SmallRestore")]
        [SerializeField] private ButtonComponent _smallRestoreButton = null;
        [SerializeField] private int _smallRestoreEnergyCount = 0;
        [SerializeField] private TextMeshProUGUI _smallRestoreEnergyCountLabel = null;
        [SerializeField] private int _smallRestoreEnergyCost = 0;
        [SerializeField] private TextMeshProUGUI _smallRestoreEnergyCostLabel = null;

        [Header("HugeRestore")]
        [SerializeField] private ButtonComponent _hugeRestoreButton = null;
        [SerializeField] private int _hugeRestoreEnergyCount = 0;
        [SerializeField] private TextMeshProUGUI _hugeRestoreEnergyCountLabel = null;
        [SerializeField] private int _hugeRestoreEnergyCost = 0;
        [SerializeField] private TextMeshProUGUI _hugeRestoreEnergyCostLabel = null;

        #region MonobehaviourMethods

        /// <summary>
        /// Labels are rewritten on every enable, so values changed in the inspector show the next
        /// time the window opens.
        /// </summary>
        private void OnEnable()
        {                   
            _adRestoreEnergyCountLabel.text = '+' + _adRestoreEnergyCount.ToString();
            _smallRestoreEnergyCountLabel.text = '+' + _smallRestoreEnergyCount.ToString();
            _smallRestoreEnergyCostLabel.text = _smallRestoreEnergyCost.ToString();
            _hugeRestoreEnergyCountLabel.text = '+' + _hugeRestoreEnergyCount.ToString();
            _hugeRestoreEnergyCostLabel.text = _hugeRestoreEnergyCost.ToString();

            // AdFinished is static, so without the matching removal in OnDisable a closed window
            // would keep adding energy for finished ads.
            AdManager.AdFinished += AdManagerOnAdFinished;

            _adRestoreButton.Click += AdRestoreOnClick;
            _smallRestoreButton.Click += SmallRestoreOnClick;
            _hugeRestoreButton.Click += HugeRestoreOnClick;
        }

        private void OnDisable()
        {
            AdManager.AdFinished -= AdManagerOnAdFinished;

            _adRestoreButton.Click -= AdRestoreOnClick;
            _smallRestoreButton.Click -= SmallRestoreOnClick;
            _hugeRestoreButton.Click -= HugeRestoreOnClick;

            // Closing the window also hides the currency panel.
            UIController.Instance.HideCurrencyPanel();
        }

        private void Update()
        {
            // The ad option is locked while a cooldown time is stored or no rewarded video is
            // loaded.
            if (GameData.NextRestoreEnergyAdTime != null || !MonoSingleton<AdManager>.Instance.IsRewardedVideoAdReady)
            {
                _adAvailableBackground.SetActive(false);
                _adUnavailableBackground.SetActive(true);
                _adRestoreButton.IsInteractable = false;

                if (GameData.NextRestoreEnergyAdTime != null)
                {
                    DateTime nextTime = (DateTime)GameData.NextRestoreEnergyAdTime;
                    TimeSpan delta = nextTime - UnbiasedTime.Instance.Now();

                    if (delta.TotalSeconds > 0)
                    {
                        // Example: 125.7 seconds left gives TotalMinutes 2.095, floored to 2, and
                        // 125.7 - 120 = 5.7, floored to 5, so the format gets 2 and 5.
                        int minutes = Mathf.FloorToInt((float)delta.TotalMinutes);
                        _adTimer.text = string.Format(_adTimerFormat, minutes, Mathf.FloorToInt((float)delta.TotalSeconds - minutes * 60));
                        _adTimer.gameObject.SetActive(true);
                        return;
                    }
                    else
                        GameData.NextRestoreEnergyAdTime = null;
                }
                else
                {
                    // No cooldown but no ad loaded: the button stays disabled with no timer shown.
                    _adTimer.gameObject.SetActive(false);
                    return;
                }
            }

            _adAvailableBackground.SetActive(true);
            _adUnavailableBackground.SetActive(false);
            _adRestoreButton.IsInteractable = true;
            _adTimer.gameObject.SetActive(false);
        }
        #endregion
        #region EventHandlers

        /// <summary>
        /// Every ad reports through the same static event, so only the tag passed in
        /// AdRestoreOnClick adds energy here.
        /// </summary>
        private void AdManagerOnAdFinished(string adTag)
        {
            if (adTag == "RestoreEnergyAd")
                AddEnergy(_adRestoreEnergyCount);
        }

        private void AdRestoreOnClick(ButtonComponent buttonComponent)
        {
            // The cooldown is stored before the ad is shown, so it runs whether or not the ad
            // completes. The callback re-enables the button, but Update disables it again while
            // the cooldown is pending.
            _adRestoreButton.IsInteractable = false;
            GameData.NextRestoreEnergyAdTime = UnbiasedTime.Instance.Now().AddSeconds(GameSettings.RestoreEnergyAdPeriod);
            MonoSingleton<AdManager>.Instance.ShowRewardedAd("RestoreEnergyAd", (result) => { _adRestoreButton.IsInteractable = true; });
        }

        private void SmallRestoreOnClick(ButtonComponent buttonComponent)
        {
            // A balance equal to the cost is enough: with a cost of 50 and 50 crowns, the purchase
            // goes through and leaves 0.
            if (_smallRestoreEnergyCost > GameData.Resources.Crowns.Value)
            {
                MonoSingleton<NotEnoughCrownsScreen>.Instance.Appear(ResourceType.Crowns);
                return;
            }

            GameData.Resources.Crowns.Value -= _smallRestoreEnergyCost;
            AddEnergy(_smallRestoreEnergyCount);
        }

        private void HugeRestoreOnClick(ButtonComponent buttonComponent)
        {
            if (_hugeRestoreEnergyCost > GameData.Resources.Crowns.Value)
            {
                MonoSingleton<NotEnoughCrownsScreen>.Instance.Appear(ResourceType.Crowns);
                return;
            }

            GameData.Resources.Crowns.Value -= _hugeRestoreEnergyCost;
            AddEnergy(_hugeRestoreEnergyCount);
        }

        /// <summary>
        /// The ad path and both purchases all end here. This method adds the amount to Energy.Value
        /// and applies no cap of its own.
        /// </summary>
        private void AddEnergy(int energyCount)
        {
            GameData.Resources.Energy.Value += energyCount;
        }
        #endregion
    }
}
