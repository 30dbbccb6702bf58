/*
 * Wraps Unity IAP for six consumable products: four coin packs and two ticket products. Start
 * calls InitializePurchasing, which registers the product IDs and passes this object to
 * UnityPurchasing.Initialize. The store later answers through OnInitialized, which keeps the
 * controller and extension provider in static fields shared by every instance. Purchases start in
 * BuyProductID, and the store reports back through ProcessPurchase or OnPurchaseFailed.
 * ProcessPurchase credits coins or tickets, sets the no-ads flag and saves the values in
 * PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener {
    /// <summary>
    /// These are static, so a Purchaser created in a later scene reuses the existing store
    /// connection. Both stay null until OnInitialized runs.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Store product IDs. They must match the IDs set up in the store listings, and ProcessPurchase
    /// compares against them ordinally.
    /// </summary>
    public static string BUY500GEMS = "com.draretia.princessshow.buy500";
    public static string BUY1200GEMS = "com.draretia.princessshow.buy1200";
    public static string BUY2800GEMS = "com.draretia.princessshow.buy2800";
    public static string BUY6500GEMS = "com.draretia.princessshow.buy6500";
    public static string FILLTICKET = "com.draretia.princessshow.fillticket";
    public static string UNLIMITTICKET = "com.draretia.princessshow.unlimitticket";

    /// <summary>
    /// Localized price strings filled by GetPrices. Indices 0 to 3 follow the coin packs from 500
    /// up to 6500.
    /// </summary>
    public string[] price = new string[4];
    public string fillprice;
    public string unlimitprice;

    static Action<bool> cu;

    /// <summary>
    /// Initialization is skipped when an earlier instance has already set the static controller.
    /// </summary>
    void Start() {
        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Initialization is asynchronous. IsInitialized stays false until OnInitialized runs, and it
    /// never becomes true if OnInitializeFailed is called instead.
    /// </summary>
    public void InitializePurchasing() {
        if (IsInitialized()) {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(BUY500GEMS, ProductType.Consumable);
        builder.AddProduct(BUY1200GEMS, ProductType.Consumable);
        builder.AddProduct(BUY2800GEMS, ProductType.Consumable);
        builder.AddProduct(BUY6500GEMS, ProductType.Consumable);
        builder.AddProduct(FILLTICKET, ProductType.Consumable);
        builder.AddProduct(UNLIMITTICKET, ProductType.Consumable);

        UnityPurchasing.Initialize(this, builder);

    }

    private bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// This reads store metadata straight from the controller, so it must be called only after
    /// OnInitialized has set m_StoreController.
    /// </summary>
    public void GetPrices() {
        price[0] = m_StoreController.products.WithID(BUY500GEMS).metadata.localizedPriceString;
        price[1] = m_StoreController.products.WithID(BUY1200GEMS).metadata.localizedPriceString;
        price[2] = m_StoreController.products.WithID(BUY2800GEMS).metadata.localizedPriceString;
        price[3] = m_StoreController.products.WithID(BUY6500GEMS).metadata.localizedPriceString;
        fillprice = m_StoreController.products.WithID(FILLTICKET).metadata.localizedPriceString;
        unlimitprice = m_StoreController.products.WithID(UNLIMITTICKET).metadata.localizedPriceString;

    }

    public void Buy500() {
        BuyProductID(BUY500GEMS);
    }
    public void Buy1200() {
        BuyProductID(BUY1200GEMS);
    }
    public void Buy2800() {
        BuyProductID(BUY2800GEMS);
    }
    public void Buy6500() {
        BuyProductID(BUY6500GEMS);
    }
    public void FillTickets() {
        BuyProductID(FILLTICKET);
    }
    public void UnlimitTickets() {
        BuyProductID(UNLIMITTICKET);
    }
    /// <summary>
    /// This only starts the purchase. The outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed, not as a return value.
    /// </summary>
    void BuyProductID(string productId) {
        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            } else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        } else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
    public void RestorePurchases() {
        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // Restoring is reached only on iOS and macOS players, through the Apple extension. Every
        // other platform just logs and returns.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback's bool only reports whether the restore request ran. Any restored
            // purchases are delivered through ProcessPurchase.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        } else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Called by Unity IAP once the product list is fetched. Storing both references here is what
    /// makes IsInitialized true.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Each coin pack adds its amount to controller.coin (300 coins plus the 1200 pack gives 1500)
    /// and sets noads to 1. The values are written to PlayerPrefs and saved at once so they survive
    /// a restart. Unknown IDs match no branch but are still returned as Complete.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {

        if (String.Equals(args.purchasedProduct.definition.id, BUY500GEMS, StringComparison.Ordinal)) {
            controller.coin += 500;
            PlayerPrefs.SetInt("coin", controller.coin);
            controller.noads = 1;
            PlayerPrefs.SetInt("noads", 1);
            PlayerPrefs.Save();
        } else if (String.Equals(args.purchasedProduct.definition.id, BUY1200GEMS, StringComparison.Ordinal)) {
            controller.coin += 1200;
            PlayerPrefs.SetInt("coin", controller.coin);
            controller.noads = 1;
            PlayerPrefs.SetInt("noads", 1);
            PlayerPrefs.Save();
        } else if (String.Equals(args.purchasedProduct.definition.id, BUY2800GEMS, StringComparison.Ordinal)) {
            controller.coin += 2800;
            PlayerPrefs.SetInt("coin", controller.coin);
            controller.noads = 1;
            PlayerPrefs.SetInt("noads", 1);
            PlayerPrefs.Save();
        } else if (String.Equals(args.purchasedProduct.definition.id, BUY6500GEMS, StringComparison.Ordinal)) {
            controller.coin += 6500;
            PlayerPrefs.SetInt("coin", controller.coin);
            controller.noads = 1;
            PlayerPrefs.SetInt("noads", 1);
            PlayerPrefs.Save();
        } else if (String.Equals(args.purchasedProduct.definition.id, FILLTICKET, StringComparison.Ordinal)) {
            // Both ticket products act through the fillTicket component on the object named
            // ticketBtn. That object must exist in the loaded scene when the purchase is
            // processed.
            GameObject.Find("ticketBtn").GetComponent<fillTicket>().FillFullTickets();
        } else if (String.Equals(args.purchasedProduct.definition.id, UNLIMITTICKET, StringComparison.Ordinal)) {
            GameObject.Find("ticketBtn").GetComponent<fillTicket>().SetUnlimitTickets();
            controller.uticket = 1;
            controller.noads = 1;
            PlayerPrefs.SetInt("uticket", controller.uticket);
            PlayerPrefs.SetInt("noads", controller.noads);
            PlayerPrefs.Save();
        } else {
        }
        // Complete tells Unity IAP that the product has been delivered, so it is not handed back
        // again on the next launch.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
