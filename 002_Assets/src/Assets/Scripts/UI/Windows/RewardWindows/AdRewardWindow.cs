/*
 * A reward window shown after an ad that shows a chest, then uses two delayed coroutines to show
 * the close button and spawn the reward; OnDisable stops both coroutines. When the spawn fires, a
 * percentage roll chooses between a weighted pick among helmets not yet collected, which is
 * granted at once, and one of the first two entries of Rewards. The id of a granted helmet is kept
 * until OnDisable, which then swaps the start menu for the purchase window of that helmet.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Services.Ads;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
    public sealed class AdRewardWindow : RewardWindow
    {
        [SerializeField] private GameObject _chest = null;
        [SerializeField] private float _closeButtonDelay;
        [SerializeField] private float _rewardsSpawnDelay;
        [SerializeField] private RectTransform _rewardsSpawnRect = null;
        /// <summary>
        /// Percent chance, compared with a roll from 0 to 99, that Rewards[0] rather than
        /// Rewards[1] is given.
        /// </summary>
        [SerializeField] private int _firstRewardDroprate;

        [Header("Helmets")]
        [SerializeField] private float _helmetsDroprate;
        [SerializeField] private List<HelmetReward> _helmetRewards;
        [SerializeField] private HelmetBanner _helmetBanner = null;
        [SerializeField] private BackButtonHandler _backButtonHandler = null;

        private IEnumerator _coinsSpawnCoroutinePointer = null;
        private IEnumerator _closeButtonCoroutinePointer = null;
        /// <summary>
        /// Set only when a helmet is granted, and read and cleared in OnDisable.
        /// </summary>
        private string _helmetId;


        #region MonobehaviourMethods

        protected override void Awake()
        {
            base.Awake();

            _backButtonHandler.CloseMethod = () => Hide(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _chest.SetActive(true);
            _helmetBanner.gameObject.SetActive(false);

            // The back button stays blocked until the close button is visible, so the window
            // cannot be dismissed before the delay ends.
            _backButtonHandler.IsBlocked = !CloseButton.gameObject.activeSelf;

            CoroutinesHolder.AfterSeconds(ref _closeButtonCoroutinePointer, _closeButtonDelay, () =>
            {
                CloseButton.Show();
                _backButtonHandler.IsBlocked = false;
            });

            CoroutinesHolder.AfterSeconds(ref _coinsSpawnCoroutinePointer, _rewardsSpawnDelay, () =>
            {
                var helmets = _helmetRewards.Where(r => !GameData.Characters.IsCollected(r.HelmetId)).ToList();

                // Random.Range with integers excludes its upper bound, so a droprate of 30
                // succeeds on rolls 0 to 29, which is 30%.
                if (helmets.Count > 0 && Random.Range(0, 100) < _helmetsDroprate)
                {
                    int min = 0;
                    // Weighted pick. With droprates 10 and 30 the roll is 0 to 39: 0 to 9 selects
                    // the first helmet and 10 to 39 the second.
                    int randomValue = Random.Range(0, helmets.Sum(t => t.Droprate));

                    foreach (var helmet in helmets)
                    {
                        if (randomValue >= min && randomValue < helmet.Droprate + min)
                        {
                            _helmetId = helmet.HelmetId;
                            _helmetBanner.Show(helmet.HelmetId);
                            GameController.Instance.ItemsManager.GiveArmor(helmet.HelmetId, false, "AdReward");
                            break;
                        }

                        min += helmet.Droprate;
                    }
                }
                else
                {
                    // This branch needs at least two entries in Rewards, because the index is 0 or
                    // 1.
                    var rewardInfo = Rewards[Random.Range(0, 100) < _firstRewardDroprate ? 0 : 1];
                    rewardInfo.RecalculateResourceAmount();
                    DisplayReward(new List<RewardInformation>() { rewardInfo }, _rewardsSpawnRect);
                }
            });
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _chest.SetActive(false);

            CoroutinesHolder.Stop(ref _closeButtonCoroutinePointer);
            CoroutinesHolder.Stop(ref _coinsSpawnCoroutinePointer);

            // Clearing the id stops a later close from opening the purchase window again.
            if (!string.IsNullOrEmpty(_helmetId))
            {
                GameController.Instance.UIController.HideStartMenu();
                GameController.Instance.UIController.ShowPurchaseWindow(_helmetId, true);
                _helmetId = null;
            }
        }
        #endregion
    }
}
