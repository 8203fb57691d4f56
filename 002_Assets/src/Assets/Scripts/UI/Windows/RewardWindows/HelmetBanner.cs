/*
 * A banner that shows the preview sprite of the character whose id matches, at the sprite's native
 * size, and then activates itself.
 */
using Assets.Scripts.Services;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.RewardWindows
{
    public class HelmetBanner : MonoBehaviour
    {
        [SerializeField] private Image _icon;

        public void Show(string id)
        {
            var controller = GameSettings.CharactersList.FirstOrDefault(c => c.Id == id);
            if (controller == null)
            {
                // For an unknown id the banner logs an error and returns before activation, so it
                // does not become visible.
                Debug.LogError("Unexpected character id: " + id);
                return;
            }

            _icon.sprite = controller.PreviewSprite;
            _icon.SetNativeSize();

            gameObject.SetActive(true);
        }
    }
}
