using System;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
    /// <summary>
    /// A helmet the ad reward may give, with its relative weight among the helmets not yet collected.
    /// </summary>
    [Serializable]
    public class HelmetReward
    {
        [SerializeField] private string _helmetId;
        [SerializeField] private int _droprate;

        public string HelmetId
        {
            get { return _helmetId; }
        }

        public int Droprate
        {
            get { return _droprate; }
        }
    }
}
