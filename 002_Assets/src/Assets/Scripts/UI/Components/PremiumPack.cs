/*
 * Represents one purchasable premium pack button. It shows the pack's resource counts, helmet,
 * discount, store price and expiry countdown, starts the purchase on click, and plays the rewards
 * when the store reports success. SetDescription must run before the pack is enabled, because
 * OnEnable and the purchase handler read _description. The price is filled in SetDescription if
 * the purchaser is ready, or later through the Initialized event. Purchase success is handled only
 * while the object is enabled, and after handling it the pack marks itself unavailable and raises
 * PackApplied.
 */
using System;
using System.Linq;

using Assets.Scripts.Extentions;
using Assets.Scripts.PremiumPacks;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Components.PremiumPacks;
using Assets.Scripts.UI.Effects;

using TMPro;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Components
{
    public class PremiumPack : ButtonComponent
    {
        /// <summary>
        /// This static event is raised for every pack instance after it handles its own successful
        /// purchase. Subscribers receive the pack that was bought.
        /// </summary>
        public static event Action<PremiumPack> PackApplied;

        /// <summary>
        /// This is the store product bought on click and matched against successful purchases.
        /// Timers and the price read the description's ProductId instead. DefaultPremiumPacksView
        /// pairs packs with descriptions by requiring these two values to be equal.
        /// </summary>
        [SerializeField]
        private string _productId;

        [SerializeField]
        private TextMeshProUGUI _coinsCount;

        [SerializeField]
        private RectTransform _coinsSpawnRect;

        [SerializeField]
        private TextMeshProUGUI _starsCount;

        [SerializeField]
        private RectTransform _starsSpawnRect;

        [SerializeField]
        private TextMeshProUGUI _crownsCount;

        [SerializeField]
        private RectTransform _crownsSpawnRect;

        [SerializeField]
        private Image _helmetImage;

        [SerializeField]
        private TextLocalizator _discountRate;

        [SerializeField]
        private TextMeshProUGUI _timerLabel;

        [SerializeField]
        private TextMeshProUGUI _price;

        [SerializeField]
        private string _format;

        [SerializeField]
        private float _resourceSpawnInterval;

        /// <summary>
        /// This field is serialized but not read anywhere in this class.
        /// </summary>
        [SerializeField]
        private float _dissapearanceOffset;

        private PremiumPackDescription _description;
        /// <summary>
        /// This stays null until a stored expiration exists for the pack's product. While it is
        /// null, Update does nothing.
        /// </summary>
        private DateTime? _expirationTime;

        public string ProductId
        {
            get { return _productId; }
        }

        public PremiumPackDescription Description
        {
            get { return _description; }
        }

        #region MONOBEHAVIOUR

        protected override void Awake()
        {
            base.Awake();

            Click += OnClick;
            Purchaser.Initialized += OnPurchaserInitialized;
        }

        /// <summary>
        /// The purchase subscription is tied to enable and disable, so a purchase completing while
        /// the pack is inactive is not handled here.
        /// </summary>
        protected virtual void OnEnable()
        {
            Purchaser.PurchaseSucceeded += OnPurchaseSucceeded;

            if (GameData.PremiumPacks.HasExpirationTime(_description.ProductId))
            {
                _expirationTime = GameData.PremiumPacks.GetExpirationTime(_description.ProductId);
                // Update is called at once so the timer label is correct on the first visible
                // frame.
                Update();
            }
        }

        private void Update()
        {
            if(_expirationTime.HasValue)
            {
                var lastTime = UnbiasedTime.Instance.Now();
                var currentTime = _expirationTime.Value;
                var span = currentTime - lastTime;

                // Once the span reaches a day, whole hours are shown instead of the hour part. For
                // example, 1 day 3 h 5 min gives TotalHours 27.08, shown as 27 with minutes 5.
                _timerLabel.text = string.Format(_format,
                          span.Days > 0 ? Mathf.FloorToInt((float)span.TotalHours) : span.Hours, span.Minutes, span.Seconds);
     
                // When the deadline passes, the pack hides itself. _expirationTime stays set, so
                // this check repeats on later frames while Update still runs.
                if (span.TotalSeconds <= 0)
                {
                    Hide();
                }
            }
        }

        protected virtual void OnDisable()
        {
            Purchaser.PurchaseSucceeded -= OnPurchaseSucceeded;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Click -= OnClick;
            Purchaser.Initialized -= OnPurchaserInitialized;
        }
        #endregion

        #region IMPLEMENTATION

        private void OnPurchaseSucceeded(Product product)
        {
            // Purchases of other products, or a null product, are ignored. This lets several pack
            // instances listen to the same static event.
            if (product == null || product.definition.id != ProductId)
            {
                return;
            }

            // Each resource's spawn is delayed by one more _resourceSpawnInterval. For example,
            // with 0.5 and coins, stars and crowns, the spawns happen at 0, 0.5 and 1.0 seconds.
            var delay = 0.0f;
            foreach (var resource in _description.Resources)
            {
                RectTransform spawnRect;
                switch (resource.ResourceType)
                {
                    case ResourceType.Coins:
                        spawnRect = _coinsSpawnRect;
                        break;
                    case ResourceType.Stars:
                        spawnRect = _starsSpawnRect;
                        break;
                    case ResourceType.Crowns:
                        spawnRect = _crownsSpawnRect;
                        break;
                    default:
                        // An unknown resource type is logged and skipped without adding to the
                        // delay, so the next valid resource takes its time slot.
                        Debug.LogError("Unexpected resource type: " + resource.ResourceType);
                        continue;
                }

                // This is a per-iteration copy captured by the delayed lambda, so each scheduled
                // spawn uses its own resource values.
                var reward = resource;
                CoroutinesHolder.Instance.AfterSeconds(delay, () => ResourcesSpawner.SpawnResourceElements(reward.ResourceType, reward.ResourceAmount, reward.ElementCapacity, spawnRect));
                delay += _resourceSpawnInterval;
            }

            if (!string.IsNullOrEmpty(_description.HelmetId))
            {
                // The helmet is granted at the delay after the last resource spawn, not at the
                // delay of the last resource itself.
                CoroutinesHolder.Instance.AfterSeconds(delay, () =>
                {
                    Hide(true);
                    if (GameData.Characters.IsTestDriveActive == true)
                    {
                        MonoSingleton<GameController>.Instance.StopTestDrive();
                    }

                    // The second argument is true only when the game has not started and the daily
                    // quests window is not shown.
                    MonoSingleton<GameController>.Instance.ItemsManager.GiveArmor(_description.HelmetId, GameController.isGameStarted == false && MonoSingleton<GameController>.Instance.UIController.DailyQuestsWindow.IsShown == false, "PremiumPack");
                });
            }

            // These two calls run immediately, before any of the delayed spawns or the helmet
            // grant above.
            PremiumPackManager.SetPremiumPackAvailability(_description, false);
            PackApplied.SafeInvoke(this);
        }

        private void OnPurchaserInitialized(bool flag)
        {
            if(flag)
            {
                // The handler unsubscribes only after a successful initialization, so a failed
                // attempt leaves it waiting for the next one.
                Purchaser.Initialized -= OnPurchaserInitialized;
                UpdateStoreData();
            }
        }

        private void UpdateStoreData()
        {
            // The product is looked up only when the purchaser reports it is initialized.
            // Otherwise, or when the id is not found, the price label keeps its current text.
            var prodInfo = MonoSingleton<Purchaser>.Instance.IsInitialized() ? Purchaser.StoreController.products.WithID(_description.ProductId) : null;
            if (prodInfo!=null)
            {
                _price.text = prodInfo.metadata.localizedPriceString;
            }
        }

        /// <summary>
        /// This method recalculates each resource's amount before writing it to the matching count
        /// label. Types other than coins, stars and crowns change no label.
        /// </summary>
        public void SetDescription(PremiumPackDescription description)
        {
            _description = description;
            UpdateStoreData();
            foreach (var resource in description.Resources)
            {
                resource.RecalculateResourceAmount();
                switch (resource.ResourceType)
                {
                    case ResourceType.Coins:
                        _coinsCount.text = resource.ResourceAmount.ToString();
                        break;
                    case ResourceType.Stars:
                        _starsCount.text = resource.ResourceAmount.ToString();
                        break;
                    case ResourceType.Crowns:
                        _crownsCount.text = resource.ResourceAmount.ToString();
                        break;
                }


                // This check sits inside the resource loop. A TestDriveComponent on the same
                // object receives the description only when Resources has at least one entry.
                if(Description.HasTestDrive)
                {
                    var testDrive = GetComponent<TestDriveComponent>();
                    if (testDrive != null)
                    {
                        testDrive.Description = Description;
                    }
                }
            }
            _discountRate.SetParams(description.DiscountRate);

            if (GameData.PremiumPacks.HasExpirationTime(description.ProductId))
            {
                _expirationTime = GameData.PremiumPacks.GetExpirationTime(description.ProductId);
                Update();
            }

            // A missing helmet is logged and the method returns. Everything above it has already
            // been applied by then.
            if (!string.IsNullOrEmpty(description.HelmetId))
            {
                var character = GameSettings.CharactersList.FirstOrDefault(c => c.Id == description.HelmetId);
                if (character == null)
                {
                    Debug.LogError("Unable to find helmet with id: " + description.HelmetId);
                    return;
                }

                _helmetImage.sprite = character.PreviewSprite;
                _helmetImage.SetNativeSize();
            }
        }

        private void OnClick(ButtonComponent buttonComponent)
        {
            // The purchase uses the serialized _productId with the "shop" source. The result
            // arrives later through Purchaser.PurchaseSucceeded.
            MonoSingleton<Purchaser>.Instance.BuyProductId(_productId, "shop");
        }
        #endregion
    }
}
