// Stand-in for Unity IAP (UnityEngine.Purchasing) and the app stores behind it. The store answers unpaid: every
// purchase fails as declined, unless a test's own call approves the next one (StoreStandIn.ApproveNextPurchase).
// Approved non-consumables are kept in the process only, and a restore gives them back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
	public enum PurchaseProcessingResult { Complete }

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
		public void Add(string id, params string[] stores) { foreach (var s in stores) ids.Add(new KeyValuePair<string, string>(s, id)); }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public bool availableToPurchase { get; internal set; } = true;
	}

	public class ProductCollection
	{
		internal List<Product> list = new List<Product>();
		public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IGooglePlayStoreExtensions : IStoreExtension { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> products = new List<ProductDefinition>();
		/// <summary>
		/// The modules passed in are dropped and the builder always starts empty; in Unity IAP
		/// those modules supply the store implementations the builder works with.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);
		/// <summary>
		/// storeIDs is ignored, so a product keeps only its own id; Unity IAP uses these to map
		/// that id to each store's own product id.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StoreStandIn(listener, builder.products);
			Engine.Later(() =>
			{
				if (store.controller.products.list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(store.controller, store);
			});
		}
	}

	/// <summary>The app store behind Unity IAP: it declines every payment unless a test approves it.</summary>
	public class StoreStandIn : IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
	{
		static int approvals;
		static readonly List<string> owned = new List<string>();

		/// <summary>Tests only: the next purchase is paid.</summary>
		public static void ApproveNextPurchase() { approvals++; }

		internal readonly Controller controller;
		readonly IStoreListener listener;

		internal StoreStandIn(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			controller = new Controller(this);
			foreach (var d in definitions)
				controller.products.list.Add(new Product { definition = d });
		}

		internal class Controller : IStoreController
		{
			readonly StoreStandIn store;
			internal Controller(StoreStandIn store) { this.store = store; }
			public ProductCollection products { get; } = new ProductCollection();
			public void InitiatePurchase(Product product) => store.Buy(product);
		}

		void Buy(Product product)
		{
			Debug.Log("[Store] purchase " + product?.definition.id);
			bool paid = approvals > 0 && product != null && product.availableToPurchase;
			if (paid) approvals--;
			Engine.Later(() =>
			{
				if (product == null || !product.availableToPurchase) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
				if (!paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
				if (product.definition.type == ProductType.NonConsumable) owned.Add(product.definition.id);
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			});
		}

		public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

		public void RestoreTransactions(Action<bool> callback)
		{
			Engine.Later(() =>
			{
				foreach (string id in owned.Distinct())
				{
					var p = controller.products.WithID(id);
					if (p == null) continue;
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
				}
				callback?.Invoke(true);
			});
		}
	}
}
