/*
 * Builds the Unity IAP catalogue from character ids, crown shop items and any premium packs in the
 * scene, then relays store outcomes through static events. The controller and extension provider
 * are static, so every instance shares one store connection. A purchase passes through
 * BuyProductId, which checks readiness and stores the placement, and then through ProcessPurchase,
 * which grants helmets, raises PurchaseSucceeded and completes the transaction at once. Failures
 * from either step arrive through PurchaseFailed, possibly with a null product.
 */
using System;
using System.Linq;
using Assets.Scripts.Extentions;
using Assets.Scripts.PremiumPacks;
using Assets.Scripts.Shop;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Services
{
    // Only a helmet bought alone is granted here; crowns and pack contents are granted by the views that listen to PurchaseSucceeded.
    public class Purchaser : MonoSingleton<Purchaser>, IStoreListener
    {
        /// <summary>
        /// Raised with true once the store is ready, or with false when initialization fails.
        /// </summary>
        public static event Action<bool> Initialized;
        public static event Action<string> PurchaseStarted;
        public static event Action<Product> PurchaseSucceeded;
        public static event Action<Product, PurchaseFailureReason> PurchaseFailed;

        /// <summary>
        /// Static so that a new instance sees an existing connection and does not initialize again.
        /// </summary>
        private static IStoreController _storeController;
        private static IExtensionProvider _storeExtensionProvider;
        /// <summary>
        /// The instance that called UnityPurchasing.Initialize; only it clears the shared store
        /// fields on destroy.
        /// </summary>
        private static Purchaser _storeListener;

        /// <summary>
        /// Placement of the latest purchase request, passed to GiveArmor when the purchase is
        /// processed; RestorePurchases sets it to "Restore".
        /// </summary>
        private string _placement;

        public static IStoreController StoreController
        {
            get { return _storeController; }
        }

        private void Start()
        {
            // Runs only while no store is connected, so a failed or unfinished initialization lets
            // another instance try again.
            if (_storeController == null)
            {
                InitializePurchasing();
            }
        }

        private void InitializePurchasing()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Helmets are one-time purchases.
            foreach (var character in GameSettings.CharactersList)
            {
                builder.AddProduct(character.Id, ProductType.NonConsumable);
            }

            // Only shop items of resource type Crowns become store products, each consumable so it
            // can be bought again.
            foreach (var item in ShopItems.Data.Where(i => i.ResourceType == ResourceType.Crowns))
            {
                builder.AddProduct(item.ProductId, ProductType.Consumable);
            }

            // Premium packs are registered only if a PremiumPackManager exists in a loaded scene
            // when Start runs.
            var premiumPackManager = FindObjectOfType<PremiumPackManager>();
            if (premiumPackManager != null)
            {
                foreach (var description in premiumPackManager.PremiumPackDescriptions)
                {
                    builder.AddProduct(description.ProductId, ProductType.NonConsumable);
                }
            }

            _storeListener = this;
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsInitialized()
        {
            // Both are set together in OnInitialized and cleared together in OnDestroy.
            return _storeController != null && _storeExtensionProvider != null;
        }

        public void BuyProductId(string productId, string placement)
        {
            if (!IsInitialized())
            {
                Debug.LogError("BuyProductId: the store is not initialized, product: " + productId);
                // Listeners get a null product here and must handle it.
                PurchaseFailed.SafeInvoke(null, PurchaseFailureReason.PurchasingUnavailable);
                return;
            }

            var product = _storeController.products.WithID(productId);
            if (product == null || !product.availableToPurchase)
            {
                Debug.LogError("BuyProductId: product is not available: " + productId);
                PurchaseFailed.SafeInvoke(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }

            // Stored before InitiatePurchase so that ProcessPurchase can find it.
            _placement = placement;
            PurchaseStarted.SafeInvoke(productId);
            _storeController.InitiatePurchase(product);
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.LogError("RestorePurchases: the store is not initialized");
                return;
            }

            // Restoring goes through the Apple extension only; when none is returned, the call
            // logs and stops.
            var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();
            if (apple == null)
            {
                Debug.Log("RestorePurchases: not supported by this store");
                return;
            }

            _placement = "Restore";
            // Restored products come back through ProcessPurchase; the result passed here is only
            // logged.
            apple.RestoreTransactions(result => Debug.Log("RestorePurchases finished: " + result));
        }

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _storeExtensionProvider = extensions;
            Initialized.SafeInvoke(true);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("Purchaser: store initialization failed: " + error);
            Initialized.SafeInvoke(false);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            var product = args.purchasedProduct;
            var productId = product.definition.id;

            // Only character ids are granted here; any other product is left to the
            // PurchaseSucceeded listeners.
            if (GameSettings.CharactersList.Any(c => c.Id == productId))
            {
                ItemsManager.Instance.GiveArmor(productId, true, _placement);
            }

            PurchaseSucceeded.SafeInvoke(product);
            GameData.HasSomethingPurchased = true;

            // Complete tells the store the purchase is done, so it is not delivered again;
            // granting must happen before this return.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log(string.Format("Purchase of {0} failed: {1}", product == null ? "?" : product.definition.id, failureReason));
            PurchaseFailed.SafeInvoke(product, failureReason);
        }

        #endregion

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Destroying a duplicate instance leaves the shared store fields in place.
            if (_storeListener == this)
            {
                _storeListener = null;
                _storeController = null;
                _storeExtensionProvider = null;
            }
        }
    }
}
