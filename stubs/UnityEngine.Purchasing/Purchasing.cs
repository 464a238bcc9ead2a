// Stands in for Unity IAP (UnityEngine.Purchasing) and the store behind it: initialisation answers with the
// products configured (once online); every purchase fails as unpaid and a restore finds nothing, unless a test sets
// FakeStore.Approve. Answers come a frame later, like a real store.
using System;
using System.Collections.Generic;
using StubSupport;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IPurchasingModule
    {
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

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    // The test switch: when true the store takes payment for every purchase and a restore finds every non-consumable.
    public static class FakeStore
    {
        public static bool Approve;
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return s_Instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Ignores the modules passed in, while Unity IAP uses them to pick the store it talks
            // to.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            // Always true in this stub, while Unity IAP sets it from whether the store actually
            // offers the product.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly Product[] m_Products;

        internal ProductCollection(Product[] products)
        {
            m_Products = products;
        }

        public Product[] all
        {
            get { return m_Products; }
        }

        public Product WithID(string id)
        {
            return Array.Find(m_Products, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            new Store(listener, builder.m_Products).Initialize();
        }
    }

    // The store app on the device: the controller and its extensions.
    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        const decimal Price = 120m;
        static int s_Transactions;

        readonly IStoreListener m_Listener;
        readonly ProductCollection m_Products;

        internal Store(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_Listener = listener;
            // Every product gets the same fixed price of 120 JPY, while Unity IAP fills this
            // metadata from the store's answer.
            m_Products = new ProductCollection(definitions.ConvertAll(d =>
                new Product(d, new ProductMetadata("¥" + Price, "JPY", Price))).ToArray());
        }

        public ProductCollection products
        {
            get { return m_Products; }
        }

        bool ListenerGone
        {
            get { return m_Listener is Object && (Object)m_Listener == null; }
        }

        internal void Initialize()
        {
            SdkRunner.Print("[IAP] initializing " + m_Products.all.Length + " products");
            SdkRunner.When(() => SdkRunner.Online, () =>
            {
                if (ListenerGone)
                {
                    return;
                }
                if (m_Products.all.Length == 0)
                {
                    SdkRunner.Print("[IAP] initialize failed: no products");
                    m_Listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                SdkRunner.Print("[IAP] initialized");
                m_Listener.OnInitialized(this, this);
            });
        }

        public void InitiatePurchase(Product product)
        {
            string id = product != null ? product.definition.id : "(none)";
            SdkRunner.Print("[IAP] purchase " + id + " requested");
            SdkRunner.After(0, () =>
            {
                if (ListenerGone)
                {
                    return;
                }
                if (product == null || m_Products.WithID(product.definition.id) != product)
                {
                    Fail(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!SdkRunner.Online)
                {
                    Fail(product, PurchaseFailureReason.PurchasingUnavailable);
                }
                else if (!FakeStore.Approve)
                {
                    Fail(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    SdkRunner.Print("[IAP] purchase " + id + " paid");
                    Deliver(product);
                }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            SdkRunner.Print("[IAP] restore requested");
            SdkRunner.After(0, () =>
            {
                if (ListenerGone)
                {
                    return;
                }
                if (!SdkRunner.Online)
                {
                    SdkRunner.Print("[IAP] restore failed: offline");
                    callback(false);
                    return;
                }
                int found = 0;
                if (FakeStore.Approve)
                {
                    foreach (Product product in m_Products.all)
                    {
                        if (product.definition.type != ProductType.Consumable)
                        {
                            found++;
                            Deliver(product);
                        }
                    }
                }
                SdkRunner.Print("[IAP] restore finished: " + found + " found");
                callback(true);
            });
        }

        void Fail(Product product, PurchaseFailureReason reason)
        {
            SdkRunner.Print("[IAP] purchase " + (product != null ? product.definition.id : "(none)") + " failed: " + reason);
            m_Listener.OnPurchaseFailed(product, reason);
        }

        void Deliver(Product product)
        {
            string transactionID = "GPA." + (++s_Transactions).ToString("D4");
            // Payload holds only the product id, while on Google Play Unity IAP puts the store's
            // purchase JSON and signature there.
            product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
            // The returned PurchaseProcessingResult is ignored, so Pending changes nothing, while
            // Unity IAP keeps a Pending purchase open and delivers it again until it is confirmed.
            m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
