/*
 * Holds the inspector-set, read-only settings for one premium pack, exposed through getters with
 * no setters. PremiumPackManager reads the product id, helmet id and the two hour-based times to
 * decide when a pack is offered and when it is withdrawn.
 */
using System.Collections.Generic;
using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.PremiumPacks
{
    [System.Serializable]
    public class PremiumPackDescription
    {
        [SerializeField]
        private string _productId;
        [SerializeField]
        private List<RewardInformation> _rewardInformations;
        /// <summary>
        /// PremiumPackManager withdraws a pack once the character with this id is collected, and
        /// its purchase handler also matches purchased ids against a non-empty value here.
        /// </summary>
        [SerializeField]
        private string _helmetId;
        /// <summary>
        /// Read as hours: the manager sets the temporary offer's deadline to now plus this value
        /// when the offer first appears.
        /// </summary>
        [SerializeField]
        private float _expirationTime;
        /// <summary>
        /// Read as hours: the manager schedules the starter and warrior packs to appear this long
        /// after the moment they are armed.
        /// </summary>
        [SerializeField]
        private float _offsetTime;
        [SerializeField]
        private float _discountRate;
        [SerializeField]
        private bool _hasTestDrive;
        [SerializeField]
        private float _testDriveTimeOffset;

        public string ProductId
        {
            get
            {
                return _productId;
            }
        }
        /// <summary>
        /// Returns the serialized list itself, so callers see the rewards in inspector order.
        /// </summary>
        public IEnumerable<RewardInformation> Resources
        {
            get
            {
                return _rewardInformations;
            }
        }
        public string HelmetId
        {
            get
            {
                return _helmetId;
            }
        }
        public float ExpirationTime
        {
            get
            {
                return _expirationTime;
            }
        }
        public float OffsetTime
        {
            get
            {
                return _offsetTime;
            }
        }
        public float DiscountRate
        {
            get
            {
                return _discountRate;
            }
        }
        public bool HasTestDrive
        {
            get
            {
                return _hasTestDrive;
            }
        }
        public float TestDriveTimeOffset
        {
            get
            {
                return _testDriveTimeOffset;
            }
        }
    }
}
