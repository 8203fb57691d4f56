/*
 * Counts monster kills in one static counter and flashes a localized combo label once two or more
 * kills land within _displayTime of each other. Start subscribes to Monster.Died, and OnDestroy
 * removes that handler. From the second kill on, each death restarts a timer on the
 * CoroutinesHolder singleton. When the timer runs out, it clears the label and resets the count to
 * zero.
 */
using System.Collections;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(TextLocalizator))]
    [RequireComponent(typeof(Animator))]
    public class Combo : MonoBehaviour
    {
        /// <summary>
        /// Static, so every Combo instance and any outside reader of Points share one running
        /// count.
        /// </summary>
        private static readonly Observable<int> _points = new Observable<int>(0);

        [SerializeField]
        private string _localizationKey;
        [SerializeField]
        private float _displayTime;

        private TextLocalizator _text;
        private Animator _animator;

        private IEnumerator _comboTimer;

        public static Observable<int> Points { get { return _points; } }

        private void Start()
        {
            _text = GetComponent<TextLocalizator>();
            _animator = GetComponent<Animator>();

            Monster.Died += MonsterOnDied;
        }

        private void MonsterOnDied(Monster monster, GameObject source, DeathType deathType)
        {
            Points.Value++;
            // A single kill leaves Points at 1 with no timer, so the label only shows from the
            // second kill.
            if (Points > 1)
            {
                // Example with _displayTime 2: kills at 0 s and 1 s give Points 2 and a reset at 3
                // s. A third kill at 2.5 s stops that timer and moves the reset to 4.5 s.
                if(_comboTimer != null)
                {
                    MonoSingleton<CoroutinesHolder>.Instance.StopCoroutine(_comboTimer);
                }
                _comboTimer = MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(_displayTime, () =>
                {
                    // Both the visible text and the localization key are cleared so the label
                    // stays empty until the next combo.
                    _text.GetComponent<TextMeshProUGUI>().text = string.Empty;
                    _text.SetLocalizationKey(string.Empty);

                    Points.Value = 0;
                });

                _text.SetLocalizationKey(_localizationKey);
                _text.SetParams(Points.Value);

                _animator.Play("Flash");
            }
        }

        private void OnDestroy()
        {
            Monster.Died -= MonsterOnDied;
        }
    }
}
