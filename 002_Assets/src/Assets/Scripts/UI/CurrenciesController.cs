/*
 * Keeps the crowns and stars labels in step with GameData.Resources and plays the collect sound
 * when either amount rises. Awake subscribes to each value's Changing event. It then calls the
 * handler once with the current value as both previous and new value. This fills the label without
 * sound, because the difference is zero. OnDestroy removes both handlers.
 */
using Assets.Scripts.Extentions.SecureTypes;
using Assets.Scripts.Services;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class CurrenciesController : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private TextMeshProUGUI _crownsValueLabel;

        [SerializeField]
        private TextMeshProUGUI _starsValueLabel;

        #endregion

        #region Unity messages

        private void Awake()
        {
            GameData.Resources.Crowns.Changing += CrownsOnChanging;
            CrownsOnChanging(GameData.Resources.Crowns, GameData.Resources.Crowns);

            GameData.Resources.Stars.Changing += StarsOnChanging;
            StarsOnChanging(GameData.Resources.Stars, GameData.Resources.Stars);
        }

        #endregion

        #region Private methods

        private void CrownsOnChanging(SecureInt32 previousValue, SecureInt32 value)
        {
            _crownsValueLabel.text = value.ToString();

            // Sound plays only on an increase: going from 10 to 15 gives a difference of 5, while
            // spending or no change stays silent. The instance check skips audio when no
            // UiAudioManager exists.
            if (value - previousValue > 0 && UiAudioManager.Instance)
            {
                UiAudioManager.Instance.PlayCollectCurrency();
            }
        }

        private void StarsOnChanging(SecureInt32 previousValue, SecureInt32 value)
        {
            _starsValueLabel.text = value.ToString();

            if (value - previousValue > 0 && UiAudioManager.Instance)
            {
                UiAudioManager.Instance.PlayCollectCurrency();
            }
        }

        private void OnDestroy()
        {
            GameData.Resources.Crowns.Changing -= CrownsOnChanging;
            GameData.Resources.Stars.Changing -= StarsOnChanging;
        }

        #endregion
    }
}
