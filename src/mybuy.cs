using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class mybuy : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so every mybuy instance shares one store connection, and Start does not initialize a
    /// second time.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    public static string[] kPs = { "com.example.mm.p10", "com.example.mm.p60", "com.example.mm.p140", "com.example.mm.p800", "com.example.mm.p2000", "com.example.mm.p300" };
    private IAppleExtensions m_AppleExtensions;
    private IMoolahExtension m_MoolahExtensions;
    private ISamsungAppsExtensions m_SamsungExtensions;
    private IMicrosoftExtensions m_MicrosoftExtensions;
    private IUnityChannelExtensions m_UnityChannelExtensions;
    private static Action<bool> gc;
    private string re1 = string.Empty;


    public mybuy()
    {
    }
    public void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }


    void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        m_SamsungExtensions = extensions.GetExtension<ISamsungAppsExtensions>();
        m_MoolahExtensions = extensions.GetExtension<IMoolahExtension>();
        m_MicrosoftExtensions = extensions.GetExtension<IMicrosoftExtensions>();
        m_UnityChannelExtensions = extensions.GetExtension<IUnityChannelExtensions>();

        m_StoreExtensionProvider = extensions;
        // Lets the class log purchases the store has put on hold.
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);




        int j = 1;
        foreach (Product item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                // Stores each available product's localized price in tf under its id plus "c", for
                // example "com.example.mm.p10c". These entries are only written when the store
                // finishes initializing.
                GameObject.Find("root").GetComponent<gamestart>().settfnum(item.definition.id+"c", item.metadata.localizedPriceString);
                j++;

                Debug.Log(string.Join(" - ",
                   new[]
                   {
                        item.metadata.localizedTitle,
                        item.metadata.localizedDescription,
                        item.metadata.isoCurrencyCode,
                        item.metadata.localizedPrice.ToString(),
                        item.metadata.localizedPriceString,
                        item.transactionID,
                        item.definition.id,
                   }));
            }
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add each consumable product to sell by way of its identifier.
        foreach (string item in kPs)
        {
            // Every id in kPs is registered as consumable. ProcessPurchase accepts only these ids.
            builder.AddProduct(item, ProductType.Consumable);
        }
        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response in OnInitialized().
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyConsumable(string text)
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(text);
    }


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
                // Every failure path calls failbuy, so the shop's waiting state is always cleared.
                GameObject.Find("root").GetComponent<gamestart>().failbuy();
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            GameObject.Find("root").GetComponent<gamestart>().failbuy();
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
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
            // On platforms other than Apple, a restore request is shown to the player as a failed
            // purchase.
            GameObject.Find("root").GetComponent<gamestart>().failbuy();
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        bool check = false;
        foreach (string item in kPs)
        {
            // Ordinal comparison, so an id must match exactly, including case.
            if (String.Equals(args.purchasedProduct.definition.id, item, StringComparison.Ordinal))
            {
                check = true;
                break;
            }
        }
        if (check)
        {
            // The consumable item has been purchased; hand its receipt over for checking.
            re1 = args.purchasedProduct.receipt;
            // The receipt is passed on to be checked. The store is still told Complete right
            // after.
            tocheck();
        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            GameObject.Find("root").GetComponent<gamestart>().failbuy();
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void tocheck()
    {
        // The receipt is read as a flat string-to-string JSON object, and its "Payload" entry is
        // what gets passed on.
        Dictionary<string, string> o = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(re1);

        GameObject.Find("root").GetComponent<gamestart>().tocheck(o["Payload"]);
    }



    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        GameObject.Find("root").GetComponent<gamestart>().failbuy();
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
