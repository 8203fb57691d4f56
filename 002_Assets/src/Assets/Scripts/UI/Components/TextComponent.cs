/*
 * Displayable component that holds a serialized TextMeshPro label reference and adds no behaviour
 * of its own.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public class TextComponent : DisplayableComponent
    {
        #region Fields

        [SerializeField]
        private TextMeshProUGUI _text;

        #endregion
    }
}
