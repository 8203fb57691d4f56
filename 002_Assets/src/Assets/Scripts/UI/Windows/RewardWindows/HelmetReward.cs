/*
 * A Unity-serialized pair of a helmet id and its drop rate, exposed through read-only properties.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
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
