/*
 * Wraps Unity IAP for buying non-consumable products whose IDs are the strings passed to
 * Initialize. The first initialization registers the IDs and starts UnityPurchasing. Later calls,
 * once the controller is stored, fetch the IDs as additional products. The IStoreListener
 * callbacks store the controller and extensions and forward results through the public events. Buy
 * and HasReceipt act only after initialization has succeeded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    public event Action<InitializationFailureReason> OnInitializeError;
    public event Action OnInitializeComplete;
    public event Action<PurchaseFailureReason> OnPurchaseError;
    public event Action<string> OnPurchaseComplete;

    // Unity IAP objects 
    private IStoreController storeController;    // The Unity Purchasing system.
    private IExtensionProvider storeExtensionProvider;   // The store-specific Purchasing subsystems.

    /// <summary>
    /// True only after OnInitialized has stored both objects; until then Buy logs an error and
    /// HasReceipt returns false.
    /// </summary>
    public bool IsInitialized => storeController != null && storeExtensionProvider != null;

    /// <summary>
    /// Setup Unity IAP. Will initialize procedure when all the purchasable items will be retrieved.
    /// </summary>
    private void Initialize_Internal(List<string> worlds)
    {
        if (IsInitialized)
        {
            // Once initialized, later calls register the new definitions through
            // FetchAdditionalProducts instead of initializing again; the success and failure
            // callbacks passed here take no action.
            HashSet<ProductDefinition> products = new HashSet<ProductDefinition>();
            for (int i = 0; i < worlds.Count; i++)
            {
                products.Add(new ProductDefinition(worlds[i], ProductType.NonConsumable));
            }
            storeController.FetchAdditionalProducts(products, () => { }, error => { });
            return;
        }

        // On the first call every ID is added as a non-consumable on the standard module, then
        // initialization starts asynchronously and is answered by OnInitialized or
        // OnInitializeFailed.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (int i = 0; i < worlds.Count; i++)
        {
            builder.AddProduct(worlds[i], ProductType.NonConsumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Buy Unity IAP
    /// </summary>
    private void Buy_Internal(string productId)
    {
        if (IsInitialized)
        {
            Product product = storeController.products.WithID(productId);

            // WithID gives null for an unknown ID, and the product must also be available for
            // purchase before a purchase is started.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.LogError("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.LogError("BuyProductID FAIL. Not initialized.");
        }
    }

    public bool HasReceipt(string world)
    {
        if (!IsInitialized)
            return false;

        Product product = storeController.products.WithID(world);

        // Unknown IDs report no receipt, the same as an uninitialized store.
        if (product == null)
            return false;

        // hasReceipt is true when the store holds a receipt for the product.
        return product.hasReceipt;
    }
    #region IStoreListener
    //
    // --- IStoreListener
    //

    //
    // This will be called when initialization completes.
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Both objects are stored before the event is raised, so OnInitializeComplete handlers can
        // already call Buy.
        storeController = controller;
        storeExtensionProvider = extensions;
        OnInitializeComplete?.Invoke();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
        OnInitializeError?.Invoke(error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Reports the bought product's definition ID to listeners and returns Complete, telling
        // Unity IAP the transaction needs no further confirmation.
        OnPurchaseComplete?.Invoke(args.purchasedProduct.definition.id);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        OnPurchaseError?.Invoke(failureReason);
        // This log uses the store-specific ID, while OnPurchaseComplete reports the definition ID.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
    #endregion

    /// <summary>
    /// Can be called again after initialization to register more product IDs.
    /// </summary>
    public void Initialize(List<string> worlds)
    {
        Initialize_Internal(worlds);
    }

    public void Buy(string world)
    {
        Buy_Internal(world);
    }

    private void Start()
    {
        
    }
}
