/*
 * Base for a reward window's counter. It binds one inspector-set ResourceType to an integer Value
 * that subclasses display.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
    public abstract class ResourceLabel : MonoBehaviour
    {
        [SerializeField]
        private ResourceType _resourceType;

        public ResourceType ResourceType
        {
            get
            {
                return _resourceType;
            }
        }

        public abstract int Value { get; set; }
    }
}
