/*
 * Drives a steam particle emission rate from combo points. A points change can only raise the
 * rate, capped at the maximum, and every frame the rate decays back toward the minimum.
 */
using static Assets.Scripts.UI.Combo;
using UnityEngine;
// ReSharper disable UnusedMember.Local

namespace Assets.Scripts.Player.CharacterEffects
{
    public class IronSteamEffect : MonoBehaviour
    {
        #region Serialized Private Fields
        [SerializeField]
        private ParticleSystem _particleSystem;

        [SerializeField]
        private float _maxEmissionRate;

        [SerializeField]
        private float _minEmissionRate;
        #endregion

        #region Private Fields
        /// <summary>
        /// EmissionModule is a struct view onto the particle system, and setting its properties
        /// writes straight to the system, so caching it once in Awake is enough.
        /// </summary>
        private ParticleSystem.EmissionModule _emission;
        #endregion

        #region Unity Messages
        private void Awake()
        {
            _emission = _particleSystem.emission;
            Points.Changed += ComboPointsOnChanged;
        }

        private void OnDestroy()
        {
            Points.Changed -= ComboPointsOnChanged;
        }
        #endregion

        #region Private Methods
        private void ComboPointsOnChanged(int points)
        {
            // Example: min 2, max 10, 5 points gives a target of min(7, 10) = 7; a current rate of
            // 4 jumps to 7, while a current 9 stays at 9.
            _emission.rateOverTime = Mathf.Max(
                _emission.rateOverTime.constant,
                Mathf.Min(_minEmissionRate + points, _maxEmissionRate));
        }

        private void Update()
        {
            // The rate loses one unit every three seconds and never drops below the minimum.
            _emission.rateOverTime = Mathf.Max(_minEmissionRate, _emission.rateOverTime.constant - Time.deltaTime / 3);
        }
        #endregion
    }
}
