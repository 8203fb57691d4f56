/*
 * Shop tile that shows one item's amount, icon and price, and runs its purchase on click. Crown
 * items are bought through the store Purchaser and show its localized price. Other resources cost
 * crowns and ask for confirmation through a shared dialog first. After a successful purchase of
 * either kind the tile plays a spawn effect of resource elements from its own rectangle.
 */
using Assets.Scripts.Extentions;
using Assets.Scripts.Services;
using Assets.Scripts.Shop;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Effects;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.UI.Shop
{
    public sealed class ShopItem : ButtonComponent
    {
        [SerializeField]
        private TextMeshProUGUI _titleResourceCount;
        [SerializeField]
        private Image _productIcon;
        [SerializeField]
        private TextMeshProUGUI _price;
        [SerializeField]
        private GameObject _priceIcon;

        private ShopItemDescription _description;
        private BuyItemConfirmationDialog _confirmationDialog;

        /// <summary>
        /// The click handler is attached only once a dialog has been given through Initialize.
        /// </summary>
        private void OnEnable()
        {
            if (_confirmationDialog != null)
            {
                Click += OnClick;
            }
            
            // Every tile listens to all purchase successes and filters by product id in the
            // handler.
            Purchaser.PurchaseSucceeded += PurchaserOnProductPurchased;
        }

        private void OnDisable()
        {
            Click -= OnClick;
            Purchaser.PurchaseSucceeded -= PurchaserOnProductPurchased;
        }

        /// <summary>
        /// Can be called again to rebind the tile; it rewires the click handler to the new dialog
        /// or leaves none when null.
        /// </summary>
        public void Initialize(ShopItemDescription description, BuyItemConfirmationDialog confirmationDialog = null)
        {
            _description = description;
            _titleResourceCount.text = _description.ResourceCount.ToString();
            _productIcon.sprite = description.ProductImage;
            _productIcon.GetComponent<RectTransform>().sizeDelta = description.ProductImageSize;

            if (description.ResourceType == ResourceType.Crowns)
            {
                // Falls back to the literal "$0" while the Purchaser is not initialized.
                // ShopController rebuilds the tiles once it is, which brings in the real store
                // price.
                _price.text = MonoSingleton<Purchaser>.Instance.IsInitialized() ? Purchaser.StoreController.products.WithID(description.ProductId).metadata.localizedPriceString : "$0";
                _priceIcon.SetActive(false);
            }
            else
            {
                _price.text = _description.Price.ToString();
                _priceIcon.SetActive(true);
            }

            // Removes the handler tied to the previous dialog first, so rebinding never leaves two
            // subscriptions.
            if (_confirmationDialog != null)
            {
                Click -= OnClick;
            }

            _confirmationDialog = confirmationDialog;

            if (_confirmationDialog != null)
            {
                Click += OnClick;
            }
        }

        private void PurchaserOnProductPurchased(Product product)
        {
            // Ordinal comparison, so only the tile whose product id matches exactly plays the
            // effect.
            if (string.Equals(product.definition.id, _description.ProductId, System.StringComparison.Ordinal))
            {
                StartEffect();
            }
        }

        private void StartEffect()
        {
            // At least 8% of the amount, rounded up. For example, 100 gives 8 and 30 gives
            // ceil(2.4) = 3.
            int minAmount = Mathf.CeilToInt(_description.ResourceCount * 0.08f);
            ResourcesSpawner.SpawnResourceElements(_description.ResourceType, _description.ResourceCount, minAmount, GetComponent<RectTransform>());
        }

        private void OnClick(ButtonComponent buttonComponent)
        {
            UiAudioManager.Instance.PlayButtonClick();

            // Crowns go straight to the store purchase; anything else costs crowns and must be
            // confirmed.
            if (_description.ResourceType == ResourceType.Crowns)
            {
                Purchaser.Instance.BuyProductId(_description.ProductId, "shop");
            }
            else
            {
                _confirmationDialog.SetDescription(_description);
                _confirmationDialog.Display(result =>
                {
                    if (result)
                    {
                        // The balance is only checked after confirmation. If it is too low, the
                        // not-enough-crowns screen opens and nothing is deducted.
                        if (GameData.Resources.Crowns < _description.Price)
                        {
                            MonoSingleton<NotEnoughCrownsScreen>.Instance.Appear(ResourceType.Crowns);
                        }
                        else
                        {
                            GameData.Resources.Crowns.Value -= _description.Price;
                            StartEffect();
                        }
                    }
                });
            }
        }
    }
}
