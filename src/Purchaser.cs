using UnityEngine;
using UnityEngine.Purchasing;
using System;
using Galroza.UI.Binding;

/// <summary>
/// Store references are static, so they survive this component being recreated and stop a second
/// Initialize call.
/// </summary>
public class Purchaser : MonoSingleton<Purchaser>, IStoreListener
{
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public Bindable<string> UnlockPermanently = new Bindable<string>();
    public Bindable<string> RemoveAds = new Bindable<string>();

    /// <summary>
    /// The new full-unlock id is the one BuyUpgrade sells. The old id stays registered so earlier
    /// purchases of it are still delivered and honoured.
    /// </summary>
    public static string kProductFullUpgradeNew = "fullunlock2";
    public static string kProductFullUpgrade = "fullunlock";
    public static string kProductRemoveAds = "removeads";

    void Start()
   {

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }

        // Runs before the store is ready, so cached unlocks apply at startup without waiting on
        // the network.
        CheckCachePurchases ();
    }

    public void InitializePurchasing() 
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // All three products are non-consumable, which lets the store restore them.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductFullUpgrade, ProductType.NonConsumable);
        builder.AddProduct(kProductRemoveAds, ProductType.NonConsumable);
        builder.AddProduct(kProductFullUpgradeNew, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyUpgrade()
    {
        // Sells the new id only; the old id can still arrive through ProcessPurchase.
        BuyProductID(kProductFullUpgradeNew); 
    }

    public void BuyRemoveAds()
    {
        BuyProductID(kProductRemoveAds);
    }

    /// <summary>
    /// Purchases are asynchronous; the outcome arrives through ProcessPurchase or OnPurchaseFailed,
    /// not here.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
    
    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // ... We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //
    private void UpdateText()
    {
        // Dereferences the store controller through GetPriceForItem, so it must only run after
        // OnInitialized.
        string upgradeTxt = MonoSingleton<GameSettings>.Instance.EnableAds.Value ? Language.Get("BUTTON_UPGRADE") : Language.Get("BUTTON_UPGRADE2");

        UnlockPermanently.Value = upgradeTxt +  " - " + GetPriceForItem(kProductFullUpgradeNew);
        RemoveAds.Value = Language.Get("BUTTON_REMOVEADS") + " - " + GetPriceForItem(kProductRemoveAds);
    }

    /// <summary>
    /// Either full-unlock id also grants ad removal. The grants are applied again if several keys
    /// are present.
    /// </summary>
    void CheckCachePurchases()
    {
        // The stored value must equal the product id itself; a key with any other value is
        // ignored.
        if (ZPlayerPrefs.HasKey(kProductFullUpgrade) && ZPlayerPrefs.GetString(kProductFullUpgrade).Equals(kProductFullUpgrade))
        {
            MonoSingleton<GameSettings>.Instance.CompleteBuyGame(true, null, kProductFullUpgrade);
            MonoSingleton<GameSettings>.Instance.CompleteBuyRemoveAds(true, null, kProductRemoveAds);
        }

        if (ZPlayerPrefs.HasKey(kProductFullUpgradeNew) && ZPlayerPrefs.GetString(kProductFullUpgradeNew).Equals(kProductFullUpgradeNew))
        {
            MonoSingleton<GameSettings>.Instance.CompleteBuyGame(true, null, kProductFullUpgradeNew);
            MonoSingleton<GameSettings>.Instance.CompleteBuyRemoveAds(true, null, kProductRemoveAds);
        }

        if (ZPlayerPrefs.HasKey(kProductRemoveAds) && ZPlayerPrefs.GetString(kProductRemoveAds).Equals(kProductRemoveAds))
        {
            MonoSingleton<GameSettings>.Instance.CompleteBuyRemoveAds(true, null, kProductRemoveAds);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Want to check and make sure the user hasn't purchased any of the IAPs that do not automatically restore
        CheckCachePurchases();
        UpdateText();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ordinal comparison, so ids must match exactly, including case.
        if (String.Equals(args.purchasedProduct.definition.id, kProductFullUpgrade, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            TransactionHitBuilder tracker = new TransactionHitBuilder();
            tracker.SetAffiliation(Application.platform.ToString());
            tracker.SetRevenue((double)args.purchasedProduct.metadata.localizedPrice);
            // Reported tax is 30% of the local price; for example, 0.99 gives 0.297. The decimal
            // price is cast to double first.
            tracker.SetTax((double)args.purchasedProduct.metadata.localizedPrice * 0.3);
            tracker.SetTransactionID(args.purchasedProduct.transactionID);
            tracker.SetShipping(0);
            tracker.SetCurrencyCode(args.purchasedProduct.metadata.isoCurrencyCode);

            // The old full unlock grants both the game and ad removal, like the new one.
            MonoSingleton<GameSettings>.Instance.CompleteBuyGame(true, tracker, kProductFullUpgrade);
            MonoSingleton<GameSettings>.Instance.CompleteBuyRemoveAds(true, tracker, kProductRemoveAds);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductFullUpgradeNew, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            TransactionHitBuilder tracker = new TransactionHitBuilder();
            tracker.SetAffiliation(Application.platform.ToString());
            tracker.SetRevenue((double)args.purchasedProduct.metadata.localizedPrice);
            tracker.SetTax((double)args.purchasedProduct.metadata.localizedPrice * 0.3);
            tracker.SetTransactionID(args.purchasedProduct.transactionID);
            tracker.SetShipping(0);
            tracker.SetCurrencyCode(args.purchasedProduct.metadata.isoCurrencyCode);

            MonoSingleton<GameSettings>.Instance.CompleteBuyGame(true, tracker, kProductFullUpgradeNew);
            MonoSingleton<GameSettings>.Instance.CompleteBuyRemoveAds(true, tracker, kProductRemoveAds);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductRemoveAds, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            TransactionHitBuilder tracker = new TransactionHitBuilder();
            tracker.SetAffiliation(Application.platform.ToString());
            tracker.SetRevenue((double)args.purchasedProduct.metadata.localizedPrice);
            tracker.SetTax((double)args.purchasedProduct.metadata.localizedPrice * 0.3);
            tracker.SetTransactionID(args.purchasedProduct.transactionID);
            tracker.SetShipping(0);
            tracker.SetCurrencyCode(args.purchasedProduct.metadata.isoCurrencyCode);

            MonoSingleton<GameSettings>.Instance.CompleteBuyRemoveAds(true, tracker, kProductRemoveAds);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Refreshes the button labels even for unrecognised products.
        UpdateText();

        // Pending leaves the transaction unfinished; Unity IAP will deliver it again until
        // ConfirmPendingPurchase is called for it.
        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Throws if the store has not initialised, because m_StoreController is null until then.
    /// </summary>
    public string GetPriceForItem(string itemCode)
    {
        Product item = m_StoreController.products.WithID(itemCode);
        if (item == null)
        {
            Debug.LogError("Couldn't fetch price for store item with id: " + itemCode);
            // Fallback label when the store has no product with this id.
            return "Buy";
        }
        return item.metadata.localizedPriceString;
    }
   
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        MonoSingleton<GameSettings>.Instance.GetGoogleAnalytics().LogEvent(new EventHitBuilder().SetEventCategory("Game Purchase Failed").SetEventAction("Failed Purchase: " + failureReason.ToString()));
        // Logs the store-specific id rather than the general product id used elsewhere.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
