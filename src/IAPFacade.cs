using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Standard Unity IAP cross-platform code, with added rescue restore function for iOS restores logic specific to iOS. 
/// addition to common code, added facade methods to convert IAP events into side effects that don't depend on specifics of
/// your application (an animation for purchasing, restoring states, and so forth). 
/// You can modify this as necessary to suit your application, but you should not need to modify
/// IAPFacade when changing products / purchase event responses as associated with each product. 
/// </summary>
public class IAPFacade : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Held statically, so every IAPFacade instance shares one controller; IsInitialized on any
    /// instance sees an initialization started by another.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public IAPui iap_ui;

    /// <summary>
    /// manual_purchasing marks a purchase the user started. It selects the success animation plus a
    /// saved unlock instead of the silent unlock, and it is cleared after ProcessPurchase,
    /// OnPurchaseFailed or the already-owned path.
    /// </summary>
    bool is_premium=false, manual_purchasing = false;

	[HeaderAttribute("External components")]
    public AdmobManager admob_manager;
    public PopupMainMenu popup_mainmenu;

	// Product identifiers for all products capable of being purchased: 
    public string entry_remove_ads = "remove_ads";

    // Store-specific identifiers for the remove-ads product, mapped in AddProduct below.
    public string entry_remove_ads_playstore = "remove_ads";
    public string entry_remove_ads_appstore = "remove_ads";

    private static IAPFacade _found = null;
    /// <summary>
    /// The null check uses Unity's overloaded comparison, so a destroyed cached instance counts as
    /// null and triggers a fresh scene search.
    /// </summary>
    public static IAPFacade find { get {
            if (_found != null) return _found;

            _found = FindObjectOfType<IAPFacade>();

            return _found;
        }
    }

    public bool IsPremium
    {
        get
        {
            return is_premium;
        }
    }

    void Start()
    {
        Init ();
    }

    /// <summary>
    /// Purchasing is only started when no controller exists yet; otherwise the existing static
    /// controller is reused.
    /// </summary>
    public void Init()
    {   // External initializer
        StartInitAnim ();   // For UI

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
            InitializePurchasing();
    }

    public void InitializePurchasing() {
        if (IsInitialized())    return;

        ReInitialize();
    }

    /// <summary>
    /// Has no initialized guard: each call starts a new asynchronous Initialize, and OnInitialized
    /// overwrites the static references when it completes.
    /// </summary>
    public void ReInitialize()
    {   // Part of the request for a more transparent init workflow
        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(entry_remove_ads, ProductType.NonConsumable, new IDs(){
            {entry_remove_ads_playstore, GooglePlay.Name},
            {entry_remove_ads_appstore, AppleAppStore.Name}
        });

        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // Both references are assigned together in OnInitialized, so checking both guards against
        // calls made between that callback's assignments.
        return m_StoreController != null && m_StoreExtensionProvider != null;;
    }

    public void PurchasePremium()
    {
        manual_purchasing = true;
        BuyProductID(entry_remove_ads);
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
            if (product != null && !product.hasReceipt && product.availableToPurchase)
            {
				// Only an unowned, purchasable product reaches the store; an owned non-consumable
				// takes the branch below instead.
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // Start work.
                StartPurchaseAnim();

                // ... buy the product. Expect an asynchronous purchase response, callback to ProcessPurchase
                m_StoreController.InitiatePurchase(product);
            }
            else if(product !=null && product.hasReceipt)
            {
                Debug.Log("BuyProductID: FAIL. Product already bought, calling appropriate functions to apply transaction.");

                // A user-started buy of an owned product plays start and end back to back, giving
                // the same UI as a completed purchase and saving the unlock. Otherwise the unlock
                // stays silent and depends on the saved flag.
                if( productId == entry_remove_ads)
                {
                    if( manual_purchasing )
                    {
                        StartPurchaseAnim();

                        UnlockPremium();
                        // Reset so later store callbacks are not mistaken for this user action.
                        manual_purchasing = false;

                        ClearPurchaseAnim();
                        PurchaseAnimSuccess();
                    }
                    else
                    {
                        UnlockPremiumByDefault();
                    }
                }
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {   // Report fail, init
            Debug.Log("RestorePurchases FAIL. Not initialized.");

            // Restoring before initialization only restarts initialization; OnInitialized then
            // applies the receipt state, and no restore animation is shown.
            ReInitialize();

            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            StartRestoreAnim();

            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                // Only a failed restore hides the animation and re-syncs from the local receipt;
                // products restored successfully arrive through ProcessPurchase.
                if( ! result ){
                    ClearRestoreAnim();
                    ManualSyncPremiumStoreEntry();
                }

            });
        }
        else {
            // Restore is specific to Apple; re-initialize and sync from the stored receipt instead.
            StartRestoreAnim();
            // Initialize completes later in OnInitialized, so the sync below reads the controller
            // already held.
            ReInitialize();

            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            ClearRestoreAnim();
            ManualSyncPremiumStoreEntry();
        }
    }

    /// <summary>
    /// Sets premium both ways from the receipt. A missing product or missing receipt locks and
    /// saves false; this does nothing only when there is no controller.
    /// </summary>
    void ManualSyncPremiumStoreEntry()
    {
        if( m_StoreController != null )
        {
            Product prod = m_StoreController.products.WithID(entry_remove_ads);

            if( prod != null && prod.hasReceipt ){
                UnlockPremium();
            }else{
                LockPremium();
            }
        }
    }




    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overwrite references held by the class:
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        //=========================
        //  External listening process (initial!)

		Product p = m_StoreController.products.WithID (entry_remove_ads);

		// A missing product leaves premium untouched. With a receipt the ads are disabled silently
		// if the saved flag is already true; without one, premium is locked and false is saved.
		if( p != null && p.hasReceipt ) {
			UnlockPremiumByDefault ();
		}

		if(p != null && !p.hasReceipt)
		{
			LockPremium ();
		}



        //=========================
        // UI

        ClearPurchaseAnim();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

        ClearPurchaseAnim();
    }

    // Whenever a purchase relevant to the application occurs, do some specific action:
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The premium product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, entry_remove_ads, StringComparison.Ordinal)){
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // Non-manual deliveries, such as restores and replays at startup, skip all UI and
            // unlock only when the saved flag is already true.
            if( manual_purchasing )
            {
                //==============
                // UI, success type
                ClearPurchaseAnim();
                PurchaseAnimSuccess();
                UnlockPremium();
            }
            else
            {
                UnlockPremiumByDefault();
            }

        }else{
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

            ClearPurchaseAnim();
        }
        manual_purchasing = false;
        // Complete tells the store the transaction is finished so it is not delivered again;
        // unrecognized products are completed too.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        ClearPurchaseAnim();

        manual_purchasing = false;
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));


        // Repeating the clear has no effect, because PlayPurchaseEnd ignores calls when nothing is
        // showing.
        ClearPurchaseAnim();
        PurchaseAnimFailure();
    }









    //  
    // --- Facade methods
    //

    void StartInitAnim()
    {
        // Placeholder for init start
    }

    public void StartPurchaseAnim()
    {
        iap_ui.PlayPurchaseStart();
    }

    void ClearPurchaseAnim()
    {
        iap_ui.PlayPurchaseEnd();
    }

    void StartRestoreAnim()
    {
        iap_ui.PlayRestoreStart();
    }

    void ClearRestoreAnim()
    {
        iap_ui.PlayRestoreEnd();
    }

    void PurchaseAnimSuccess()
    {
        iap_ui.PlayPurchaseSuccess();
    }

    void PurchaseAnimFailure()
    {
        iap_ui.PlayPurchaseFailure();
    }

    void UnlockPremium()
    {
        //==============================
        // USER DATA
        UserData.Instance.isVersionPremium = true;
        UserData.Instance.Save();
        //==============================
        admob_manager.SetAdsDisabled(true);
     
    }

    void UnlockPremiumByDefault()
    {
        // A receipt alone never sets the saved flag here; only UnlockPremium writes true.
        if (!UserData.Instance.isVersionPremium)
            return;
        print("PURCHASE FOUND");
        //=========================
        // Handle the case of reinstalling the app, but the system already purchased it

        // * do silent instant premium unlock with no UI buildups
        admob_manager.SetAdsDisabled (true);
    }

    void LockPremium()
    {
        // Ads are re-enabled on the AdmobManager found in the scene and also on the admob_manager
        // field, which may be the same object.
        AdmobManager m = FindObjectOfType<AdmobManager>();
        if(m != null)
        {
            m.SetAdsDisabled(false);
        }
        //==============================
        // USER DATA
        UserData.Instance.isVersionPremium = false;
        UserData.Instance.Save();
        //==============================
        admob_manager.SetAdsDisabled(false);
    }


}
