// Stands in for Unity IAP (UnityEngine.Purchasing, the billing service): answers unpaid unless a test makes it pay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.PlayerLoop;

namespace UnityEngine.Purchasing
{
    /// <summary>The host's and tests' controls for the store stand-in.</summary>
    public static class StoreStandIn
    {
        /// <summary>Price and title the store reports, by product id (the host fills it).</summary>
        public static readonly Dictionary<string, (string price, string title)> Catalogue =
            new Dictionary<string, (string price, string title)>();

        /// <summary>When true a purchase is paid; false (the default) the store answers unpaid.</summary>
        public static bool Pays;

        private static int transactions;

        static StoreStandIn()
        {
            Host.OnReset += () =>
            {
                Catalogue.Clear();
                Pays = false;
                transactions = 0;
            };
        }

        internal static string NewReceipt(Product product)
        {
            transactions++;
            return "{\"Store\":\"fake\",\"TransactionID\":\"" + product.definition.id + "." + transactions +
                   "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
        }
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public enum PurchaseFailureReason
    {
        UserCancelled
    }

    public enum Result
    {
        True,
        False
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class AmazonApps
    {
        public const string Name = "AmazonAppStore";
    }

    public static class MacAppStore
    {
        public const string Name = "MacAppStore";
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all => products;

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    /// <summary>Store ids per store: the collection initializer { id, store }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                byStore[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return byStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<(string id, ProductType type)> products = new List<(string id, ProductType type)>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The store ids are ignored, so each product's storeSpecificId equals its id. Unity IAP
        /// takes the id listed for the active store.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (!products.Exists(p => p.id == id))
            {
                products.Add((id, type));
            }
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        Dictionary<string, string> GetIntroductoryPriceDictionary();
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers on the next frame with the configured products, priced from the catalogue.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var configured = builder.products.ToArray();
            // Initialization always succeeds here, because nothing calls OnInitializeFailed.
            Host.NextFrame(() =>
            {
                var products = configured.Select(p =>
                {
                    StoreStandIn.Catalogue.TryGetValue(p.id, out var entry);
                    // Every configured product is offered as available. When the catalogue lacks
                    // its id, its price and title are empty strings. Unity IAP marks products the
                    // store does not know as unavailable.
                    return new Product
                    {
                        definition = new ProductDefinition { id = p.id, storeSpecificId = p.id, type = p.type },
                        metadata = new ProductMetadata
                        {
                            localizedPriceString = entry.price ?? "",
                            localizedTitle = entry.title ?? ""
                        },
                        availableToPurchase = true
                    };
                }).ToArray();
                var store = new StoreController(listener, new ProductCollection(products));
                listener.OnInitialized(store, store);
            });
        }
    }

    internal class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        /// <summary>Answers on the next frame: paid only when StoreStandIn.Pays was set at the call.</summary>
        public void InitiatePurchase(Product product)
        {
            bool pays = StoreStandIn.Pays;
            Host.NextFrame(() =>
            {
                if (pays)
                {
                    product.receipt = StoreStandIn.NewReceipt(product);
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default;
        }

        /// <summary>
        /// The callback is dropped and never called, whereas on Apple stores Unity IAP calls it
        /// when a purchase is deferred.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }

        /// <summary>
        /// This always gives an empty dictionary, unlike Unity IAP, which gives introductory price
        /// data per product.
        /// </summary>
        public Dictionary<string, string> GetIntroductoryPriceDictionary()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>Restores nothing; reports success on the next frame.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
            {
                Host.NextFrame(() => callback(true));
            }
        }
    }

    public class SubscriptionInfo
    {
        private readonly string productId;
        private readonly Result subscribed;

        internal SubscriptionInfo(string productId, Result subscribed)
        {
            this.productId = productId;
            this.subscribed = subscribed;
        }

        public string getProductId()
        {
            return productId;
        }

        public Result isSubscribed()
        {
            return subscribed;
        }
    }

    public class SubscriptionManager
    {
        private readonly Product product;

        /// <summary>
        /// intro_json is ignored here.
        /// </summary>
        public SubscriptionManager(Product product, string intro_json)
        {
            this.product = product;
        }

        /// <summary>Subscribed while the product holds a receipt.</summary>
        public SubscriptionInfo getSubscriptionInfo()
        {
            return new SubscriptionInfo(product.definition.storeSpecificId,
                string.IsNullOrEmpty(product.receipt) ? Result.False : Result.True);
        }
    }
}
