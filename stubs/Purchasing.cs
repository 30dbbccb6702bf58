// Stand-in for Unity's in-app billing service, UnityEngine.Purchasing (not the real service). It
// answers unpaid: Initialize builds a store whose display prices come from prices.txt beside this
// file (an unlisted product is returned but not available to purchase), and every purchase ends in
// OnPurchaseFailed. Only a test's own call to ApproveNextPurchase lets one through to
// ProcessPurchase; the start never makes that call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }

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

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        /// <summary>
        /// The product type is ignored and only the id is kept, unlike Unity IAP's
        /// ConfigurationBuilder, which records each product's type for the store.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        /// <summary>
        /// This is always the plain id in this stub, whereas in Unity IAP it can be a different id
        /// configured for a particular store.
        /// </summary>
        public string storeSpecificId => id;
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();
        public Product WithID(string id) => byId.TryGetValue(id, out var p) ? p : null;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        static bool approved;

        /// <summary>For tests only: the next purchase goes through to ProcessPurchase.</summary>
        public static void ApproveNextPurchase() => approved = true;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            approved = false;
            var prices = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "prices.txt"))
                .Select(l => l.Trim().Split(' ', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            var store = new Store(listener);
            foreach (var id in builder.ids)
            {
                var product = new Product { availableToPurchase = prices.ContainsKey(id) };
                product.definition.id = id;
                product.metadata.localizedPriceString = prices.TryGetValue(id, out var price) ? price : "";
                store.products.byId[id] = product;
            }
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public Store(IStoreListener listener) { this.listener = listener; }

            public void InitiatePurchase(Product product)
            {
                if (approved)
                {
                    approved = false;
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(IStoreExtension)this;
            /// <summary>
            /// This always reports failure without contacting any store, unlike Unity IAP on Apple
            /// platforms, which reports whether the restore succeeded.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(false);
        }
    }
}
