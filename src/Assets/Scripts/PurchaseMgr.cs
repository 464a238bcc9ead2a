/*
 * Sets up Unity IAP in Start with one non-consumable and two consumable products, and receives
 * store events through the IStoreListener methods. Purchase and Restore only start asynchronous
 * store work. Callers then poll isPurchasing, isRestoring and restoreState until the flags drop.
 * Each delivered product is applied to UserData by loading it, changing it and saving it in
 * ProcessPurchase, which also feeds the restore result through m_Restored.
 */
using UnityEngine;
using UnityEngine.Purchasing;

// アプリ内課金（Unity IAP）：広告削除と修理キット
public class PurchaseMgr : SingletonMono<PurchaseMgr>, IStoreListener
{
    public enum ItemName
    {
        Unknown,
        NoAds,
        ContinueKit3,
        ContinueKit15,
    }

    public enum RestoreState
    {
        Nop,
        Success,
        Failure,
    }

    const string ProductID_NoAds = "journey.noads";
    const string ProductID_ContinueKit3 = "journey.continuekit3";
    const string ProductID_ContinueKit15 = "journey.continuekit15";

    IStoreController m_Controller = null;
    IExtensionProvider m_Extensions = null;
    /// <summary>
    /// Set by Purchase and cleared only by ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    bool m_IsPurchasing = false;
    bool m_IsRestoring = false;
    /// <summary>
    /// Set when NoAds arrives during a restore, and read by the restore callback to tell a real
    /// restore from an empty one.
    /// </summary>
    bool m_Restored = false;
    RestoreState m_RestoreState = RestoreState.Nop;

    // ストアの初期化が終わったか
    public bool isReady
    {
        // Stays false when initialization fails, because only OnInitialized sets the controller.
        get { return m_Controller != null; }
    }

    public bool isPurchasing
    {
        get { return m_IsPurchasing; }
    }

    public bool isRestoring
    {
        get { return m_IsRestoring; }
    }

    public RestoreState restoreState
    {
        get { return m_RestoreState; }
    }

    void Awake()
    {
        // このクラスのインスタンスが他に無いかチェック
        if (this != Instance)
        {
            // 他に存在するならGameObjectを破棄する
            DestroyOnAwake();
            return;
        }

        // Sceneをまたいでも破棄しない
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(ProductID_NoAds, ProductType.NonConsumable);
        builder.AddProduct(ProductID_ContinueKit3, ProductType.Consumable);
        builder.AddProduct(ProductID_ContinueKit15, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    static string GetProductID(ItemName name)
    {
        switch (name)
        {
        case ItemName.NoAds:
            return ProductID_NoAds;
        case ItemName.ContinueKit3:
            return ProductID_ContinueKit3;
        case ItemName.ContinueKit15:
            return ProductID_ContinueKit15;
        }
        // Unknown maps to null, which makes GetProduct, GetProductData and Purchase do nothing.
        return null;
    }

    Product GetProduct(ItemName name)
    {
        string id = GetProductID(name);
        // Before initialization, or for Unknown, no product is looked up.
        if (!isReady || id == null)
        {
            return null;
        }
        return m_Controller.products.WithID(id);
    }

    // 価格などの情報（ストアから届くまでnull）
    public ProductMetadata GetProductData(ItemName name)
    {
        Product product = GetProduct(name);
        return product != null ? product.metadata : null;
    }

    // 購入開始（isPurchasingがfalseに戻るまでストアの応答待ち）
    public void Purchase(ItemName name)
    {
        Product product = GetProduct(name);
        // A product the store does not offer, or one not yet offered, is only logged, and
        // isPurchasing stays false.
        if (product == null || !product.availableToPurchase)
        {
            Debug.Log("Purchase not available: " + name);
            return;
        }
        m_IsPurchasing = true;
        m_Controller.InitiatePurchase(product);
    }

    // 購入済みアイテムの復元（isRestoringがfalseに戻るとrestoreStateに結果）
    public void Restore()
    {
        if (!isReady)
        {
            // The failure is reported at once and isRestoring is never set, so a caller polling
            // isRestoring sees the result immediately.
            m_RestoreState = RestoreState.Failure;
            return;
        }
        m_IsRestoring = true;
        // Resetting here keeps a result from an earlier restore from leaking into this one.
        m_Restored = false;
        m_RestoreState = RestoreState.Nop;
        // Uses the Apple extension, and only purchases processed before this callback runs count
        // toward the result.
        m_Extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) =>
        {
            if (!result)
            {
                m_RestoreState = RestoreState.Failure;
            }
            else
            {
                // For example, when the store succeeds but no NoAds purchase was processed, the
                // state is Nop rather than Success.
                m_RestoreState = m_Restored ? RestoreState.Success : RestoreState.Nop;
            }
            m_IsRestoring = false;
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_Controller = controller;
        m_Extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialize failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;
        string id = product.definition.id;

        // Loading first means the change is applied to the stored data and not to a stale copy
        // before Save writes it back.
        SingletonMono<UserData>.I().Load();
        switch (id)
        {
        case ProductID_NoAds:
            SingletonMono<UserData>.I().SetNoAds();
            if (m_IsRestoring)
            {
                m_Restored = true;
            }
            break;
        case ProductID_ContinueKit3:
            // The consumables add kits by count, so each delivery adds again, and a repeated
            // delivery would add twice.
            SingletonMono<UserData>.I().AddContinueKit(3);
            break;
        case ProductID_ContinueKit15:
            SingletonMono<UserData>.I().AddContinueKit(15);
            break;
        default:
            Debug.Log("Unknown product: " + id);
            break;
        }
        SingletonMono<UserData>.I().Save();

        // Restored purchases are kept out of the transaction report, so only new sales are passed
        // to ElnebexAnalytics.Transaction.
        if (!m_IsRestoring)
        {
            ElnebexAnalytics.Transaction(id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.receipt);
        }
        Debug.Log("Purchased: " + id);
        m_IsPurchasing = false;
        // Returning Complete tells Unity IAP the purchase is finished, so it is not delivered
        // again as pending.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed: " + (product != null ? product.definition.id : "") + " " + reason);
        // Clearing the flag lets a polling caller stop waiting. No UserData change is made for a
        // failed purchase.
        m_IsPurchasing = false;
    }
}
