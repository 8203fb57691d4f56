/*
 * Counts a chest unlock down toward an end time read from UnbiasedTime. Each frame it updates a
 * fill bar, a remaining-time label and a crown price, and once the end time passes it raises
 * Finished and disables itself. Activate sets the target and runs one Update immediately.
 */
using System;
using Assets.Scripts.Extentions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.LockedChests {
    public class LockedChestUnlockProgress : MonoBehaviour {
        [SerializeField] private Image _fillImage;
        [SerializeField] private string _format;
        [SerializeField] private TextMeshProUGUI _timeoutLabel;
        [SerializeField] private TextMeshProUGUI _unlockPrice;

        private DateTime _finalTimestamp;
        private float _unlockTime;

        public event Action Finished;
        public int Price { get; private set; }

        public void Activate(DateTime finalTimestamp, float unlockTime) {
            _finalTimestamp = finalTimestamp;
            _unlockTime = unlockTime;
            enabled = true;
            Update();
        }

        private void Update() {
            if (Time.timeScale > 0.0f) {
                if (_finalTimestamp < UnbiasedTime.Instance.Now()) {
                    Finished.SafeInvoke();
                    enabled = false;
                    return;
                }

                TimeSpan timeout = _finalTimestamp - UnbiasedTime.Instance.Now();
                // With an unlock time of 3600 s and 900 s left, the fill is 1 − 900/3600 = 0.75.
                _fillImage.fillAmount = 1.0f - (float)timeout.TotalSeconds / _unlockTime;
                _timeoutLabel.text = string.Format(_format, (int)timeout.TotalHours, timeout.Minutes, timeout.Seconds);
                // One crown per started 600 s: 1500 s left gives 2.5, which rounds up to 3.
                Price = Mathf.CeilToInt((float)timeout.TotalSeconds / 600.0f);
                _unlockPrice.text = Price.ToString();
            }
            else { //Emulate deltaTime=0 but keep timer status by adding current frame time step before return
                // While paused, the deadline moves forward by the frame's real time, so the time
                // remaining stays frozen.
                _finalTimestamp = _finalTimestamp.AddSeconds(Time.unscaledDeltaTime);
            }
        }
    }
}
