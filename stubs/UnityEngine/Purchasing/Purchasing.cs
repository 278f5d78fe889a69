// Stand-in for Unity's billing service. It initialises when asked and lists the configured
// products; a purchase answers unpaid (OnPurchaseFailed) unless a test's own call has approved the
// next one; restore on the Apple extension reports success and restores nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IStoreConfiguration { }
	public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
	public interface IPurchasingModule { }

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public override string ToString() { return definition.id; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.all.Add(new Product { definition = new ProductDefinition { id = id, type = type }, availableToPurchase = true });
			return this;
		}

		public T Configure<T>() where T : IStoreConfiguration { return (T)(object)new Store(null, null); }
	}

	public static class UnityPurchasing
	{
		static bool approveNext;

		/// <summary>Stand-in only, for a test's own call: the next purchase is paid.</summary>
		public static void ApproveNextPurchase() { approveNext = true; }
		internal static void Reset() { approveNext = false; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener, builder.products);
			listener.OnInitialized(store, store);
		}

		internal static bool TakeApproval()
		{
			bool paid = approveNext;
			approveNext = false;
			return paid;
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayConfiguration
	{
		readonly IStoreListener listener;
		public ProductCollection products { get; private set; }

		public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

		public void InitiatePurchase(Product product)
		{
			if (UnityPurchasing.TakeApproval())
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
			else
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
		public void RestoreTransactions(Action<bool> callback) { callback(true); }
		public void SetPublicKey(string key) { }
	}
}
