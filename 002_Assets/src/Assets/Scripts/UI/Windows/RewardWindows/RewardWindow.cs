/*
 * Shared base for reward windows that owns the inspector-set rewards and one label per resource
 * type. DisplayReward resets the matching labels, then after a short pause spawns flying resource
 * elements for each reward, staggered by a fixed interval. Each element adds its amount to its
 * label when it arrives. Every call also raises the static RewardReceived event with the concrete
 * window type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.UI.Effects;
using Assets.Scripts.UI.Components;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
    public abstract class RewardWindow : Window
    {
        [SerializeField]
        private List<ResourceLabel> _rewardLabels;
        [SerializeField]
        private List<RewardInformation> _rewards;

        [SerializeField]
        private float _rewardSpawnInterval;

        /// <summary>
        /// Raised immediately by DisplayReward, before any element spawns or arrives. A doubled
        /// display raises it again with the same list.
        /// </summary>
        public static event Action<Type, List<RewardInformation>> RewardReceived;

        protected List<RewardInformation> Rewards
        {
            get
            {
                return _rewards;
            }
        }

        protected void DisplayReward(List<RewardInformation> rewards, RectTransform spawnRect, bool doubleCurrentReward = false)
        {
            UiAudioManager.Instance.PlayKingChest();
            foreach (var reward in rewards)
            {
                if (!doubleCurrentReward)
                {
                    // Skipped when doubling, so new arrivals stack on the values already shown.
                    ExecuteForLabel(reward.ResourceType, label => { label.Value = 0; });
                }
            }
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.1f, () =>
            {
                for (int i = 0; i < rewards.Count; i++)
                {
                    // Copied on each iteration so each delayed closure spawns its own reward
                    // rather than the last one.
                    var reward = rewards[i];
                    // For example, an interval of 0.3 with three rewards gives delays of 0, 0.3
                    // and 0.6 seconds after the 0.1 second pause, and the first spawns at once.
                    float delay = _rewardSpawnInterval * i;
                    Action spawnAction = () =>
                    {
                        ExecuteForLabel(reward.ResourceType, label =>
                        {
                            foreach (var resourceElement in ResourcesSpawner.SpawnResourceElements(reward.ResourceType, reward.ResourceAmount, reward.ElementCapacity, spawnRect))
                            {
                                resourceElement.Arrived += ResourceElementOnArrived;
                            }
                            // A label stays hidden when its amount is zero.
                            label.gameObject.SetActive(reward.ResourceAmount > 0);
                        });
                    };

                    if (delay > 0f)
                    {
                        MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(delay, spawnAction);
                    }
                    else
                    {
                        spawnAction.SafeInvoke();
                    }
                }
            });

            RewardReceived.SafeInvoke(GetType(), rewards);
        }

        private void ResourceElementOnArrived(ResourceElement resourceElement, int amount)
        {
            // Unsubscribing here makes each element count once.
            resourceElement.Arrived -= ResourceElementOnArrived;
            ExecuteForLabel(resourceElement.ResourceType, label => { label.Value += amount; });
        }

        private void ExecuteForLabel(ResourceType resourceType, Action<ResourceLabel> action)
        {
            // Only the first label of a type is used. A missing label is logged and the action is
            // skipped.
            var label = _rewardLabels.FirstOrDefault(rl => rl.ResourceType == resourceType);
            if (label == null)
            {
                Debug.LogError(string.Format("Unable to find ResourceLabel for resource '{0}' for window '{1}'", resourceType, GetType().Name));
            }
            else
            {
                action.SafeInvoke(label);
            }
        }

        protected virtual void OnEnable()
        {
            foreach (var label in _rewardLabels)
            {
                label.gameObject.SetActive(false);
            }
            CloseButton.Hide(true);
            UiAudioManager.Instance.PlayNewScreenAppear();
        }

        protected virtual void OnDisable()
        {
            CloseButton.Hide(true);
            foreach (var label in _rewardLabels)
            {
                label.Value = 0;
                label.gameObject.SetActive(false);
            }
        }
    }
}
