/*
 * Counts kills credited to the assigned character's GameObject and promotes it through the ranks
 * in _rankData in order. When the kill count reaches the next rank's threshold, that rank's icon
 * is shown, the promotion effect plays, the rank's own effect turns on and the previous rank's
 * effect turns off. Once every rank is reached, kills are still counted but nothing else changes.
 */
using UnityEngine;
// ReSharper disable UnusedMember.Local

namespace Assets.Scripts.Player.CharacterEffects
{
    public class SoldierEffect : MonoBehaviour
    {
        #region Serialisable Types
        /// <summary>
        /// One promotion step. Only the next rank's threshold is checked, so entries should be
        /// ordered by rising KillsCount.
        /// </summary>
        [System.Serializable]
        private class RankData
        {
            #region Serialized Private Fields
            [SerializeField]
            private Sprite _icon;

            [SerializeField]
            private float _killsCount;

            [SerializeField]
            private ParticleSystem _effect;
            #endregion

            #region Public Properties
            public Sprite Icon => _icon;

            public float KillsCount => _killsCount;

            public ParticleSystem Effect => _effect;
            #endregion
        }
        #endregion

        #region Serialized Private Fields
        [SerializeField]
        private CharacterController _characterController;

        [SerializeField]
        private SpriteRenderer _spriteRenderer;

        [SerializeField]
        private ParticleSystem _promotionEffect;

        [SerializeField]
        private RankData[] _rankData;
        #endregion

        #region Private Fields
        /// <summary>
        /// Index of the next rank to reach, which equals the number of promotions so far.
        /// </summary>
        private int _currentRank;
        private int _killsCount;
        #endregion

        #region Unity Messages
        private void Awake()
        {
            if (_characterController == null)
            {
                Debug.LogError("CharacterController not set!");
                // Without a controller no handler is subscribed, so the effect never reacts. The
                // unsubscribe in OnDestroy is then a harmless no-op.
                return;
            }

            Monster.Died += MonsterOnDied;
        }

        private void OnDestroy()
        {
            Monster.Died -= MonsterOnDied;
        }
        #endregion

        #region Private Methods
        private void MonsterOnDied(Monster monster, GameObject killingGameObject, DeathType deathType)
        {
            // Kills credited to any other GameObject do not count, even if they come from this
            // character's actions.
            if (killingGameObject != _characterController.gameObject)
            {
                return;
            }

            _killsCount++;

            // At most one promotion happens per kill. With thresholds [3, 10], kill 3 reaches rank
            // 0 and kill 10 reaches rank 1. From kill 11 on, _currentRank is 2, which equals
            // Length, so the handler returns.
            if (_currentRank >= _rankData.Length || _killsCount < _rankData[_currentRank].KillsCount)
            {
                return;
            }

            _spriteRenderer.sprite = _rankData[_currentRank].Icon;
            _promotionEffect.Play();
            // Uses Unity's object truthiness, so a null or destroyed effect is skipped.
            if (_rankData[_currentRank].Effect)
            {
                _rankData[_currentRank].Effect.gameObject.SetActive(true);
            }

            // Turning off the previous rank's effect leaves only the newest rank's effect active.
            if (_currentRank > 0 && _rankData[_currentRank - 1].Effect != null)
            {
                _rankData[_currentRank - 1].Effect.gameObject.SetActive(false);
            }

            // The index is advanced last, so the steps above all refer to the rank just reached.
            _currentRank++;
        }
        #endregion
    }
}
