// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service, answered unpaid. Initialize
// succeeds on the next frame with the products configured (available, each at a plain store price
// of 120 JPY); every purchase fails on the next frame (OnPurchaseFailed, PurchasingUnavailable).
// Nothing is ever bought.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }
	public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public class ProductDefinition
	{
		internal ProductDefinition(string id) { this.id = id; }
		public string id { get; private set; }
		/// <summary>The store's ID: the product's own ID.</summary>
		public string storeSpecificId { get { return id; } }
	}

	public class ProductMetadata
	{
		internal ProductMetadata(decimal localizedPrice) { this.localizedPrice = localizedPrice; }
		public decimal localizedPrice { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(120m); availableToPurchase = true; }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }
		public string receipt { get { return null; } }
	}

	public class ProductCollection
	{
		readonly Product[] products;
		internal ProductCollection(Product[] products) { this.products = products; }
		public Product[] all { get { return products; } }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
	}

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		StandardPurchasingModule() { }
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		readonly HashSet<ProductDefinition> definitions = new HashSet<ProductDefinition>();
		ConfigurationBuilder() { }
		/// <summary>
		/// The modules are ignored here; in Unity they supply the store the builder configures.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public HashSet<ProductDefinition> products { get { return definitions; } }
		/// <summary>
		/// The product type is dropped, since definitions here keep only the ID; Unity's
		/// ProductDefinition keeps the type.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.RemoveWhere(d => d.id == id);
			definitions.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Answers on the next frame: OnInitialized with the products, or OnInitializeFailed(NoProductsAvailable) when there are none.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var controller = new Controller(listener, builder.products.Select(d => new Product(d)).ToArray());
			Deferred.Post(() =>
			{
				if (controller.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(controller, controller);
			});
		}

		sealed class Controller : IStoreController, IExtensionProvider
		{
			readonly IStoreListener listener;
			public Controller(IStoreListener listener, Product[] products) { this.listener = listener; this.products = new ProductCollection(products); }
			public ProductCollection products { get; private set; }
			/// <summary>The stand-in takes no payment: the purchase fails on the next frame.</summary>
			public void InitiatePurchase(Product product)
			{
				Debug.Log("Billing stand-in: purchase of " + (product != null ? product.definition.id : "null") + " refused (no payment here)");
				Deferred.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
			}
			/// <summary>
			/// Does nothing here; in Unity it completes the pending transaction with the store.
			/// </summary>
			public void ConfirmPendingPurchase(Product product) { }
		}
	}
}
