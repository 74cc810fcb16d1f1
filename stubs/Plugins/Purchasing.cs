// Stand-in for Unity IAP (no store here): products get a stand-in price, purchases are declined unless a test approves them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The product type is dropped here; Unity IAP keeps it in the product's definition.
            definitions.Add(new ProductDefinition(id, id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
        public string id { get; }
        public string storeSpecificId { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString, decimal localizedPrice, string isoCurrencyCode)
        { this.localizedPriceString = localizedPriceString; this.localizedPrice = localizedPrice; this.isoCurrencyCode = isoCurrencyCode; }
        public string localizedPriceString { get; }
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true in this stub; in Unity IAP it reflects what the store reports for the
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }
        public Product[] all { get; }
        public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        static IStoreListener listener;
        static StandInStore store;
        static int transactionCounter;

        static UnityPurchasing() { UnityEngine.Hosting.Player.Resetting += () => { listener = null; store = null; transactionCounter = 0; }; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.definitions.ConvertAll(d => new Product(d, new ProductMetadata("$1.99", 1.99m, "USD"))).ToArray();
            UnityPurchasing.listener = listener;
            store = new StandInStore(listener, new ProductCollection(products));
            // OnInitialized runs at once, before Initialize returns, with one price for every
            // product; Unity IAP initialises asynchronously and gives each product the store's
            // price.
            listener.OnInitialized(store, store);
        }

        public static PurchaseProcessingResult ApprovePurchaseForTest(string productId)
        {
            if (listener == null || store == null) throw new InvalidOperationException("UnityPurchasing is not initialized");
            Product product = store.products.WithID(productId) ?? throw new ArgumentException("Unknown product: " + productId);
            product.transactionID = "test-" + (++transactionCounter);
            return listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener owner;
            public StandInStore(IStoreListener owner, ProductCollection products) { this.owner = owner; this.products = products; }
            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log($"Store: {product.definition.id} not paid (stand-in store)");
                // The failure reaches the listener synchronously, inside InitiatePurchase; Unity
                // IAP reports the outcome later, once the store has answered.
                owner.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Store: RestoreTransactions, nothing to restore (stand-in store)");
                // Succeeds at once with nothing restored, where Unity IAP answers only after
                // asking the store.
                callback?.Invoke(true);
            }
        }
    }
}
