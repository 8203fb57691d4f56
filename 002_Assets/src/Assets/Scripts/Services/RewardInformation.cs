/*
 * An inspector-set reward of one resource type with a min and max amount;
 * RecalculateResourceAmount rolls a fresh amount, which stays until it is rolled or set again.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Services
{
    [Serializable]
    public class RewardInformation
    {
        [SerializeField] private ResourceType _resourceType;
        [SerializeField] private int _minResourceAmount;
        [SerializeField] private int _maxResourceAmount;
        [SerializeField] private int _elementCapacity = 1;

        /// <summary>
        /// Not serialized, so it is 0 until it is rolled or set.
        /// </summary>
        private int _resourceAmount;

        public ResourceType ResourceType
        {
            get { return _resourceType; }
        }

        public int ResourceAmount
        {
            get { return _resourceAmount; }
            set { _resourceAmount = value; }
        }

        public int ElementCapacity
        {
            get { return _elementCapacity; }
        }

        public void RecalculateResourceAmount()
        {
            // Unity's int Random.Range excludes its upper bound, so the +1 makes max inclusive:
            // min 5 and max 10 give 5 through 10.
            _resourceAmount = Random.Range(_minResourceAmount, _maxResourceAmount + 1);
        }
    }
}
