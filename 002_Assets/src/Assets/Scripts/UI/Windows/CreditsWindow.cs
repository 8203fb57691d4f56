/*
 * A credits panel whose web button, wired once in Awake, opens a fixed web page through
 * Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649
namespace Assets.Scripts.UI.Windows
{
    public class CreditsWindow: MonoBehaviour
    {
        [SerializeField] private Button _webButton;

        private void Awake() {
            _webButton.onClick.AddListener(WebButtonOnClicked);
        }

        private void WebButtonOnClicked() {
            Application.OpenURL(@"http://studio.example/");
        }
    }
}
#pragma warning restore 649
