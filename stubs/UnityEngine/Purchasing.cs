// Stand-in for Unity IAP (com.unity.purchasing, namespace UnityEngine.Purchasing): the members the game calls, over a local store that answers unpaid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }

	public enum PurchaseProcessingResult { Complete }

	public enum InitializationFailureReason { NoProductsAvailable = 1 }

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ProductUnavailable = 2, PaymentDeclined = 5
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
		public string id { get; }
		public ProductType type { get; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
		}
		public string localizedPriceString { get; }
		public string isoCurrencyCode { get; }
		public decimal localizedPrice { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		/// <summary>
		/// Always true in this stub; in Unity IAP the store sets it, and it can be false for a
		/// product the store does not offer.
		/// </summary>
		public bool availableToPurchase => true;
	}

	public class ProductCollection
	{
		private readonly Dictionary<string, Product> _byId;
		internal ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); _byId = all.ToDictionary(p => p.definition.id); }
		public Product[] all { get; }
		public Product WithID(string id) => id != null && _byId.TryGetValue(id, out var p) ? p : null;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
		public Product purchasedProduct { get; }
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() => _instance;
	}

	public class ConfigurationBuilder
	{
		private readonly List<ProductDefinition> _products = new List<ProductDefinition>();
		/// <summary>
		/// The modules passed in are ignored here; in Unity IAP they choose and configure the store
		/// that Initialize connects to.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!string.IsNullOrEmpty(id) && _products.All(p => p.id != id)) _products.Add(new ProductDefinition(id, type));
			return this;
		}

		internal IEnumerable<ProductDefinition> Definitions => _products;
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// The listener is answered synchronously, before Initialize returns, whereas Unity IAP
			// initializes asynchronously and calls the listener later.
			var store = new LocalStore(listener, builder.Definitions);
			if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
			else listener.OnInitialized(store, store);
		}
	}

	/// <summary>
	/// The store of this machine: it lists the products the game registered (no price is known here: the store holds none),
	/// and answers every purchase unpaid (PaymentDeclined). Only a test's own call to <see cref="AnswerNextPurchasePaid"/>
	/// makes the next purchase answer paid. Non-consumables paid for are owned and replayed by RestoreTransactions.
	/// </summary>
	public sealed class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private static bool _nextPurchasePaid;
		private static readonly HashSet<string> _owned = new HashSet<string>();
		private readonly IStoreListener _listener;

		/// <summary>Host side, for tests: the next purchase (one only) answers paid.</summary>
		public static void AnswerNextPurchasePaid() => _nextPurchasePaid = true;

		/// <summary>Host side, for tests: forgets the pending paid answer and what was owned.</summary>
		public static void Reset() { _nextPurchasePaid = false; _owned.Clear(); }

		internal LocalStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			_listener = listener;
			products = new ProductCollection(definitions.Select(d => new Product(d, new ProductMetadata("", "", 0m))));
		}

		public ProductCollection products { get; }

		public void InitiatePurchase(Product product)
		{
			if (product == null || products.WithID(product.definition.id) != product)
			{
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!_nextPurchasePaid)
			{
				Debug.Log("Store: purchase of " + product.definition.id + " was not paid");
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			_nextPurchasePaid = false;
			if (product.definition.type != ProductType.Consumable) _owned.Add(product.definition.id);
			// The value ProcessPurchase returns is not looked at in this stub; in Unity IAP a
			// Pending result leaves the purchase unfinished until it is confirmed.
			_listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default(T);

		public void RestoreTransactions(Action<bool> callback)
		{
			foreach (var product in products.all.Where(p => _owned.Contains(p.definition.id)))
			{
				_listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
			// Always reports success in this stub; Unity IAP passes on the store's own result for
			// the restore.
			callback?.Invoke(true);
		}
	}
}
