// Stand-in for Unity IAP (billing): it initialises with the products the builder was given, none
// with a receipt, and every purchase answers unpaid (failed). Only a test's own call to
// UnityPurchasing.GiveReceiptForTest gives a product a receipt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, UserCancelled, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool hasReceipt;
        public bool availableToPurchase = true;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs { public Product purchasedProduct; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids.Add(new KeyValuePair<string, string>(s, id)); }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
        internal string For(string store) => ids.FirstOrDefault(i => i.Key == store).Value;
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs ids)
        {
            // Only the Google Play id is kept as the store-specific id, falling back to the
            // product id; Unity IAP picks the id for the store it runs on.
            products.Add(new Product { definition = new ProductDefinition { id = id, type = type, storeSpecificId = ids.For(GooglePlay.Name) ?? id } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static readonly HashSet<string> receipts = new HashSet<string>();

        /// <summary>For tests only: the store holds a receipt for this product from the next initialisation on.</summary>
        public static void GiveReceiptForTest(string productId) => receipts.Add(productId);
        public static void ClearReceiptsForTest() => receipts.Clear();

        /// <summary>
        /// Initialisation answers at once, inside this call, and never fails; Unity IAP calls
        /// OnInitialized later and may call OnInitializeFailed instead.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            foreach (var p in builder.products) { p.hasReceipt = receipts.Contains(p.definition.id); store.products.all.Add(p); }
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            /// <summary>The store answers on the next frame, as the real one answers later: unpaid.</summary>
            public void InitiatePurchase(Product product)
            {
                Console.WriteLine("[billing] purchase of " + product.definition.id + " started");
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    Console.WriteLine("[billing] purchase of " + product.definition.id + ": unpaid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, UnityEngine.EngineHost.scheduler);
            }
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            /// <summary>
            /// Restoring here always reports failure and restores nothing.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(false);
        }
    }
}
