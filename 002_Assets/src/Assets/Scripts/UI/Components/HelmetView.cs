/*
 * Displays a character's preview sprite and, if a label is assigned, a "new" marker for characters
 * the player has not yet collected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components
{
    public class HelmetView : DisplayableComponent
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private TextMeshProUGUI _newLabel;

        public void SetCharacter(CharacterController character, bool displayIfNew = true)
        {
            _image.sprite = character.PreviewSprite;
            _image.SetNativeSize();
            // _newLabel is optional, and Unity's object truth test skips it when no label is
            // assigned.
            if (_newLabel)
            {
                // The marker appears only when displayIfNew is true and the character is not
                // collected. Passing false hides it even for an uncollected character.
                _newLabel.gameObject.SetActive(displayIfNew && !Services.GameData.Characters.IsCollected(character.Id, false));
            }
        }
    }
}
