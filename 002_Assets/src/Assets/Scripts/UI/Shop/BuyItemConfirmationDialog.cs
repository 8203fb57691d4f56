/*
 * Confirmation dialog that shows the item being bought and reports acceptance when the player taps
 * that item. Tapping it deactivates the dialog and invokes the inherited Callback with true. On
 * iOS each time it is enabled it plays a warning haptic.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Shop;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Windows;
using UnityEngine;

namespace Assets.Scripts.UI.Shop
{
    public class BuyItemConfirmationDialog : DialogWindow
    {
        [SerializeField] 
        private ShopItem _shopItem;

        protected override void OnEnable()
        {
            base.OnEnable();
            _shopItem.Click += ShopItemOnClick;
            // This fires on every enable, so each time the dialog opens.
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Warning);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _shopItem.Click -= ShopItemOnClick;
        }

        private void ShopItemOnClick(ButtonComponent buttonComponent)
        {
            gameObject.SetActive(false);
            Callback.SafeInvoke(true);
        }

        public void SetDescription(ShopItemDescription description)
        {
            // No dialog is passed here, so the embedded item does not wire its own purchase
            // handler; its Click reaches only ShopItemOnClick.
            _shopItem.Initialize(description);
        }
    }
}
