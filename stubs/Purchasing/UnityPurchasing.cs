// Stand-in for Unity IAP (UnityEngine.Purchasing): lists the configured products and answers every purchase unpaid.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// This is always true here. In Unity IAP it is false when the store does not offer the
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        private readonly Product[] _all;

        internal ProductCollection(Product[] products)
        {
            _all = products;
        }

        public Product WithID(string id)
        {
            return _all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is dropped here, so consumables and non-consumables are not told apart,
        /// unlike Unity IAP.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.definitions);
            EngineHost.Post(() =>
            {
                StandInStore.current = store;
                // Initialization always succeeds here. Unity IAP calls OnInitializeFailed when the
                // store cannot be reached, a member this listener interface lacks.
                listener.OnInitialized(store, store);
            });
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider
    {
        // Settings of the stand-in: every product's price, in Currency.
        public static decimal Price = 0.99m;
        public static string Currency = "USD";

        internal static StandInStore current;
        private readonly IStoreListener _listener;

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d, MetadataFor(d.id))).ToArray());
        }

        public ProductCollection products { get; }

        // The store never takes payment: every purchase is answered as declined.
        public void InitiatePurchase(Product product)
        {
            EngineHost.Post(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        // For tests only: makes the last initialized store report a paid purchase of the product.
        public static PurchaseProcessingResult CompletePurchaseForTest(string productId)
        {
            return current._listener.ProcessPurchase(new PurchaseEventArgs(current.products.WithID(productId)));
        }

        private static ProductMetadata MetadataFor(string id)
        {
            // The price and title are made up here, whereas Unity IAP gets them from the store.
            // For example, an id "pack.gold" gets the title "gold".
            return new ProductMetadata
            {
                localizedPriceString = Price.ToString("0.00", CultureInfo.InvariantCulture) + " " + Currency,
                localizedTitle = id.Substring(id.LastIndexOf('.') + 1)
            };
        }
    }
}
