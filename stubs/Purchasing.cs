// Stand-in for Unity IAP (UnityEngine.Purchasing) and the billing service behind it (plain): the store holds the
// products it was configured with and answers unpaid, declining every purchase (PaymentDeclined).
// Only a test may set UnityPurchasing.approvePurchases to have it approve instead.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// A product's ids in each store.
    public class IDs : IEnumerable
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            ids[store] = id;
        }

        public IEnumerator GetEnumerator()
        {
            return ids.GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
    }

    public class ProductCollection
    {
        private readonly List<Product> all = new List<Product>();

        public ProductCollection(IEnumerable<string> ids)
        {
            foreach (string id in ids)
                all.Add(new Product { definition = new ProductDefinition { id = id } });
        }

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        public readonly List<string> products = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Keeps only the id and ignores the type and store ids, unlike Unity IAP's builder, which
        /// records them in the product definition.
        /// </summary>
        public void AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(id);
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        /// Set only by a test: the store then approves purchases instead of declining them.
        public static bool approvePurchases = false;

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public IStoreListener listener;
            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                if (approvePurchases)
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            /// Nothing was bought, so nothing is restored.
            public void RestoreTransactions(Action<bool> callback)
            {
                callback(true);
            }
        }

        /// <summary>
        /// The listener is called before this returns, unlike Unity IAP, where initialization
        /// completes asynchronously.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Store store = new Store { listener = listener, products = new ProductCollection(builder.products) };
            listener.OnInitialized(store, store);
        }
    }
}
