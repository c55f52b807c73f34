// Stands in for Unity IAP (UnityEngine.Purchasing and .Security): a store that answers unpaid, so every purchase fails.
using System;
using System.Collections.Generic;
using System.Text.Json;
using StubServices;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }

	public interface IStoreConfiguration { }

	public interface IStoreExtension { }

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		/// <summary>
		/// A new module is made on each call here, while Unity IAP's Instance hands back one shared
		/// module.
		/// </summary>
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
	}

	public class Product
	{
		// receipt: null for a product not bought; tests hand a paid one to ProcessPurchase with a receipt.
		public Product(string id, ProductType type, string receipt = null)
		{
			definition = new ProductDefinition(id, id, type);
			this.receipt = receipt;
		}

		public ProductDefinition definition { get; }
		public bool availableToPurchase { get; set; } = true;
		public string receipt { get; }
	}

	public class ProductCollection
	{
		readonly List<Product> all = new List<Product>();

		internal ProductCollection(IEnumerable<Product> products) { all.AddRange(products); }

		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class ConfigurationBuilder
	{
		class GooglePlayConfiguration : IGooglePlayConfiguration
		{
			public string PublicKey;
			public void SetPublicKey(string key) { PublicKey = key; }
		}

		readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();
		internal readonly List<Product> Products = new List<Product>();

		/// <summary>
		/// The modules are ignored here, so Configure offers only IGooglePlayConfiguration and
		/// throws for any other configuration type, while Unity IAP takes configurations from the
		/// modules passed in.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public T Configure<T>() where T : IStoreConfiguration
		{
			if (googlePlay is T config) return config;
			throw new ArgumentException("no configuration " + typeof(T).Name);
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			Products.Add(new Product(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public const float StoreTime = 1f;	// game time the store's payment sheet stays open

		// Answers at once: the controller with the added products while online, else a failure.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Offline, this reports PurchasingUnavailable at once, while Unity IAP does not fail
			// for a missing network but keeps trying and answers once it reaches the store.
			if (Application.internetReachability == NetworkReachability.NotReachable)
				listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
			else
				listener.OnInitialized(new StoreController(listener, builder.Products), new ExtensionProvider());
		}

		class StoreController : IStoreController
		{
			readonly IStoreListener listener;

			public StoreController(IStoreListener listener, List<Product> products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public ProductCollection products { get; }

			// The store shows its payment sheet, then declines: no payment is ever taken.
			public void InitiatePurchase(Product product)
			{
				Host.Showing["store"] = "purchase " + product.definition.storeSpecificId;
				Host.Print("[store] purchase requested: " + product.definition.storeSpecificId);
				Later.After(StoreTime, () =>
				{
					Host.Showing.Remove("store");
					Host.Print("[store] payment declined: " + product.definition.storeSpecificId);
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				});
			}
		}

		class ExtensionProvider : IExtensionProvider, IAppleExtensions
		{
			public T GetExtension<T>() where T : IStoreExtension
			{
				if (this is T extension) return extension;
				throw new ArgumentException("no extension " + typeof(T).Name);
			}

			// Nothing was ever bought, so there is nothing to restore.
			public void RestoreTransactions(Action<bool> callback) { Later.After(0f, () => callback(true)); }
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public static class GooglePlayTangle
	{
		/// <summary>
		/// Gives no bytes here, while the GooglePlayTangle and AppleTangle classes that Unity IAP
		/// generates return the app's key data.
		/// </summary>
		public static byte[] Data() { return new byte[0]; }
	}

	public static class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	public class CrossPlatformValidator
	{
		class Receipt : IPurchaseReceipt
		{
			public string productID { get; set; }
			public DateTime purchaseDate { get; set; }
			public string transactionID { get; set; }
		}

		/// <summary>
		/// The key, root certificate and bundle id are all ignored here, so Validate checks no
		/// signature and no bundle id, while Unity IAP's validator verifies both.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		// Accepts only a readable receipt {"productID":..,"purchaseDate":..,"transactionID":..}.
		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			try
			{
				using (var doc = JsonDocument.Parse(unityIAPReceipt))
				{
					JsonElement root = doc.RootElement;
					var receipt = new Receipt
					{
						productID = root.GetProperty("productID").GetString(),
						purchaseDate = root.GetProperty("purchaseDate").GetDateTime(),
						transactionID = root.GetProperty("transactionID").GetString()
					};
					if (string.IsNullOrEmpty(receipt.productID) || string.IsNullOrEmpty(receipt.transactionID))
						throw new IAPSecurityException("receipt without product or transaction");
					return new IPurchaseReceipt[] { receipt };
				}
			}
			catch (Exception e) when (!(e is IAPSecurityException))
			{
				throw new IAPSecurityException("unreadable receipt: " + e.Message);
			}
		}
	}
}
