using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store references are static, so every instance and later scene shares one initialized store.
/// </summary>
public class IAPController : MonoBehaviour, IStoreListener
{

    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";

    // Для проверки куплен ли subscription продукт.
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.MineVex.SuperHeroTap";

    // IAP Controller
    private static IStoreController m_StoreController;          // иницилизированный экземпляр Unity IAP
    private static IExtensionProvider m_StoreExtensionProvider; // Доп. провайдер Apple App Store.


    /// <summary>
    /// Because the references are static, only the first Start that runs before initialization
    /// begins it.
    /// </summary>
    private void Start()
    {
        // если нет инициализированного экземпляра
        if (m_StoreController == null)
        {
            // настройка
            InitializePurchasing();
        }
    }

    // код взят из документации, с добавлением продуктов
    public void InitializePurchasing()
    {
        // если уже проинициализированно - exit
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(kProductIDConsumable, ProductType.Consumable);
        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);
        // Only the subscription maps to per-store IDs. The other products use their plain ID on
        // every store.
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs
        {
            { kProductNameAppleSubscription, AppleAppStore.Name },
            { kProductNameGooglePlaySubscription, GooglePlay.Name }
        });

        // Initialization is asynchronous. Until OnInitialized runs, every buy or restore only logs
        // and returns.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Только если установлены ссылки на m_StoreController и m_StoreExtensionProvider
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyConsumable()
    {
        // когда кнопка нажата - покупка
        BuyProductID(kProductIDConsumable);
    }

    public void BuyNonConsumable()
    {
        // когда кнопка нажата - покупка
        BuyProductID(kProductIDNonConsumable);
    }

    public void BuySubscription()
    {
        // когда кнопка нажата - покупка
        BuyProductID(kProductIDSubscription);
    }

    private void BuyProductID(string productId)
    {
        // если Purchasing был проинициализирован ранее
        if (IsInitialized())
        {
            // ... найти продукт Purchasing subsystem
            Product product = m_StoreController.products.WithID(productId);

            // если продукт существует и можно купить
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through
                // ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // иначе ...
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // если Purchasing не был проинициализирован
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // восстановление непотребляемых покупок для iOS. Не работает на других платформах
    public void RestorePurchases()
    {
        // если Purchasing не был проинициализирован
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Also runs on macOS players, not only iOS.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
            {
                // result only reports whether the restore ran. Restored products come back through
                // ProcessPurchase.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    // --- Требуемые методы IStoreListener --- более подробно смотреть в документации
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // ссылки для текущих платформ
        m_StoreController = controller;
        // Both references are set together, and only here, so IsInitialized turns true only after
        // a successful init.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The references stay null after a failure, so a later InitializePurchasing call tries
        // again.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Returns Complete for every product, recognized or not, so the store treats each transaction
    /// as finished and does not deliver it again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ordinal comparison: IDs must match exactly, including case.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }

        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Возвращать Complete (для получения продукта), либо Pending (для валидации игровым сервером)
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Покупка не была завершена.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
