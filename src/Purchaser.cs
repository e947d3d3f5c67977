using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    public static string productID_2000Coins = "2000coins";
    public static string productID_5000Coins = "5000coins";
    public static string productID_10000Coins = "10000coins";
    public static string productID_50000Coins = "50000coins";

    public PopupMessage Popup;

    public AudioSource AudioSource;
    public AudioClip BuySound;

    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    // Use this for initialization
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(productID_2000Coins, ProductType.Consumable);
        builder.AddProduct(productID_5000Coins, ProductType.Consumable);
        builder.AddProduct(productID_10000Coins, ProductType.Consumable);
        builder.AddProduct(productID_50000Coins, ProductType.Consumable);

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void Buy2000Coins()
    {
        BuyProductID(productID_2000Coins);
    }

    public void Buy5000Coins()
    {
        BuyProductID(productID_5000Coins);
    }

    public void Buy10000Coins()
    {
        BuyProductID(productID_10000Coins);
    }

    public void Buy50000Coins()
    {
        BuyProductID(productID_50000Coins);
    }

    private void BuyProductID(string productId)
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
                Popup.ShowMessage("Something went wrong :(", "It seems that the item not available", string.Empty, "OK");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet.
            Popup.ShowMessage("Something went wrong :(", "Can't access the store.", string.Empty, "OK");
        }
    }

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
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (string.Equals(args.purchasedProduct.definition.id, productID_2000Coins, System.StringComparison.Ordinal))
        {
            VirtualCurrencyManager.Instance.AddVirtualCurrency(16000, true);
        }
        else if (string.Equals(args.purchasedProduct.definition.id, productID_5000Coins, System.StringComparison.Ordinal))
        {
            VirtualCurrencyManager.Instance.AddVirtualCurrency(40000, true);
        }
        else if (string.Equals(args.purchasedProduct.definition.id, productID_10000Coins, System.StringComparison.Ordinal))
        {
            VirtualCurrencyManager.Instance.AddVirtualCurrency(80000, true);
        }
        else if (string.Equals(args.purchasedProduct.definition.id, productID_50000Coins, System.StringComparison.Ordinal))
        {
            VirtualCurrencyManager.Instance.AddVirtualCurrency(400000, true);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        AudioSource.PlayOneShot(BuySound);
        Popup.ShowMessage("Success", "Purchased successfuly", string.Empty, "Great :)");

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed; show the reason to the user.
        Popup.ShowMessage("Something went wrong :(", failureReason.ToString(), string.Empty, "OK");
    }
}
