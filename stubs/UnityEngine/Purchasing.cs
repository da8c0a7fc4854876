// Stand-in for Unity IAP (UnityEngine.Purchasing): billing that always answers unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    /// <summary>
    /// Has no members, so no failure reason exists and nothing here calls OnInitializeFailed;
    /// Unity's enum has reasons such as PurchasingUnavailable.
    /// </summary>
    public enum InitializationFailureReason
    {
    }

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

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface ISamsungAppsExtensions : IStoreExtension
    {
    }

    public interface IMicrosoftExtensions : IStoreExtension
    {
    }

    public interface IMoolahExtension : IStoreExtension
    {
    }

    public interface IUnityChannelExtensions : IStoreExtension
    {
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all { get { return products; } }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers OnInitialized on the next frame with the products the builder holds.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products.Select(StandInStore.Price).ToArray());
            StandInStore.Later(listener, () => listener.OnInitialized(store, store));
        }
    }

    /// <summary>
    /// The store behind the stand-in: prices come from a rule on the product id (an id ending in
    /// "p" and a number N, as "com.example.mm.p60", is N tenths of a yuan: ¥6.00; any other id is
    /// unknown to the store and not available). Every purchase fails as declined, unless a test
    /// has called <see cref="CompleteNextPurchaseForTest"/>.
    /// </summary>
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, ISamsungAppsExtensions,
        IMicrosoftExtensions, IMoolahExtension, IUnityChannelExtensions
    {
        static string nextReceiptPayload;
        static int transactions;
        readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        /// <summary>
        /// For tests only: the next InitiatePurchase succeeds, and its product's receipt is
        /// {"Store":"StandInStore","TransactionID":...,"Payload":receiptPayload}. Null cancels.
        /// </summary>
        public static void CompleteNextPurchaseForTest(string receiptPayload)
        {
            nextReceiptPayload = receiptPayload;
        }

        internal static Product Price(ProductDefinition definition)
        {
            int p = definition.id.LastIndexOf('p');
            if (p < 0 || !int.TryParse(definition.id.Substring(p + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int amount))
            {
                return new Product(definition, new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m), false);
            }
            decimal price = amount / 10m;
            string text = "¥" + price.ToString("0.00", CultureInfo.InvariantCulture);
            return new Product(definition, new ProductMetadata(text, amount + " coins", string.Empty, "CNY", price), true);
        }

        /// <summary>Calls back on the next frame when the listener is a MonoBehaviour, at once otherwise.</summary>
        internal static void Later(IStoreListener listener, Action callback)
        {
            if (listener is MonoBehaviour mb && mb)
            {
                mb.StartCoroutine(NextFrame(callback));
            }
            else
            {
                callback();
            }
        }

        static IEnumerator NextFrame(Action callback)
        {
            yield return null;
            callback();
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            string payload = nextReceiptPayload;
            nextReceiptPayload = null;
            if (payload == null)
            {
                Debug.Log("[store] purchase of " + product.definition.id + " declined: the stand-in store takes no payment");
                Later(listener, () => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            product.transactionID = "standin-" + ++transactions;
            product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Store", "StandInStore" },
                { "TransactionID", product.transactionID },
                { "Payload", payload }
            });
            // The PurchaseProcessingResult the listener returns is dropped; in Unity a Pending
            // result keeps the transaction open for a later confirmation.
            Later(listener, () => listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // Any extension type gets this same object, whatever the platform; Unity gives only
            // the extensions of the store in use.
            return (T)(IStoreExtension)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Answers false at once and restores nothing; Unity asks Apple's store and calls back
            // later.
            callback(false);
        }

        /// <summary>
        /// The callback is dropped, so no purchase is ever reported as deferred.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // src only names this namespace in a using directive; this type keeps the namespace present.
    public interface IPurchaseReceipt
    {
    }
}
