/*
 * A window presenting one premium pack. Awake looks up the pack's description by the serialized
 * product id among the PremiumPackManager's available descriptions. Show also shows the pack and
 * the bottom panel, Hide passes its mode on to the pack, and the back button hides the window
 * without the immediate flag.
 */
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.UI.Components;

#pragma warning disable 649
namespace Assets.Scripts.UI.Windows
{
    public class PremiumPackWindow : Window
    {
#pragma warning disable 649
        [UnityEngine.SerializeField] private BackButtonHandler _backButtonHandler;
        [UnityEngine.SerializeField] private PremiumPack _premiumPack;
        [UnityEngine.SerializeField] private string _productId;
#pragma warning restore 649

        public PremiumPack PremiumPack => _premiumPack;

        protected override void Awake() {
            base.Awake();
            // FirstOrDefault passes null when no available description has this product id.
            _premiumPack.SetDescription(PremiumPacks.PremiumPackManager.Instance.AvailablePackDescriptions.FirstOrDefault(d => d.ProductId == _productId));
            _backButtonHandler.CloseMethod = () => {
                Hide(false);
            };
        }

        /// <summary>
        /// Runs every frame while the window is enabled, and closes the window immediately once the
        /// pack's own object has been deactivated.
        /// </summary>
        private void Update() {
            if(!_premiumPack.gameObject.activeSelf)
                Hide(true);
        }

        public override void Show() {
            base.Show();
            _premiumPack.Show();
            GameController.Instance.UIController.ShowBotPanel();
        }

        public override void Hide(bool immediately) {
            base.Hide(immediately);
            _premiumPack.Hide(immediately);
        }
    }
}
#pragma warning restore 649
