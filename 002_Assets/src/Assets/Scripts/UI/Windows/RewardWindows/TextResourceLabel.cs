/*
 * Shows a resource label's Value as plain text in a TextMeshPro field. The setter updates the text
 * and the stored number together, so they stay in step.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
    public sealed class TextResourceLabel : ResourceLabel
    {
        [SerializeField]
        private TextMeshProUGUI _label;

        private int _value;

        public override int Value
        {
            get
            {
                return _value;
            }
            set
            {
                _label.text = value.ToString();
                _value = value;
            }
        }
    }
}
