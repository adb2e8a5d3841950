/*
 * Connects the shop interface to Amazon in-app purchasing: construction subscribes to
 * AmazonIAPManager events and requests item data for three product identifiers. A finished item
 * data response marks billing as supported, and Purchase needs that before it sends a purchase
 * request. Purchase results arrive later through the event handlers, which save the SKU through
 * the save callback and report the outcome once through the stored result callback. Deinitialize
 * unsubscribes the same handlers that Initialize added.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ShopAmazon : Shop {
    /// <summary>
    /// Stays false until the item data request finishes, and is set true even if every SKU came
    /// back unavailable.
    /// </summary>
    private bool billingSupported;

    public ShopAmazon(ShopSystem.OnProductSave onProductSave) {
        Debug.Log("using amazon shop");
        this.onProductSave = onProductSave;
        // Initialize runs after the save callback is stored, because the purchase and update
        // handlers call it.
        Initialize();
    }

    #region implemented abstract members of Shop
    public override void Initialize() {
        AddPurchaseListener();
        AddRestoreListener();

        Debug.Log("initiate amazon shop");
        // This call is asynchronous; the answer comes back through itemDataRequestFinishedEvent or
        // itemDataRequestFailedEvent.
        AmazonIAP.initiateItemDataRequest(new string[] { 
            ProductIdentifiers.LEVELUNLOCKER,
            ProductIdentifiers.UNLIMITEDJUMPS,
            ProductIdentifiers.SEASON4
        });
    }

    public override void Deinitialize() {
        RemovePurchaseListener();
        RemoveRestoreListener();
    }

    public override void Update() {
    }

    public override void Purchase(
        string identifier, int quantity,
        ShopSystem.OnProductPurchase buttonEnableCallback,
        ShopSystem.OnProductPurchase buyResultCallback) {
        onProductPurchaseName = identifier;
        onProductPurchase = buttonEnableCallback;
        // Without billing support no request is sent and the result callback is not stored, so
        // this call reports no buy result.
        if(billingSupported) {
            onBuyResult = buyResultCallback;
            AmazonIAP.initiatePurchaseRequest(identifier);
        } 
        // This is called with false right after the request, whether or not billing is supported,
        // and it passes the identifier given to Purchase.
        if (onProductPurchase != null) {
            onProductPurchase.Invoke(false, onProductPurchaseName);
        }
    }

    public override void RestoreItems() {
    }
    #endregion

    #region PurchaseEvents
    /// <summary>
    /// Every handler added here is removed by the matching line in RemovePurchaseListener.
    /// </summary>
    public override void AddPurchaseListener() {
        AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent += purchaseSucceededEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
        AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
        AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
    }

    public override void RemovePurchaseListener() {
        AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSucceededEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
        AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
        AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;
    }

    public override void AddRestoreListener() {
    }

    public override void RemoveRestoreListener() {
    }

    private void itemDataRequestFailedEvent() {
        Debug.Log("itemDataRequestFailedEvent");
    }

    private void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems) {
        billingSupported = true;
        Debug.Log("itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count + ", avaiable items: " + availableItems.Count);
    }

    private void purchaseSucceededEvent(AmazonReceipt receipt) {
        Debug.Log("purchaseSucceededEvent: " + receipt.sku);
        if (onProductSave != null) {
            // Saves the SKU taken from the receipt, with 1 as the last argument.
            onProductSave(receipt.sku, "", 1);
        }
        if (onBuyResult != null) {
            // Reports the identifier passed to Purchase rather than the receipt SKU, then clears
            // the callback so one purchase gives at most one result.
            onBuyResult(true, onProductPurchaseName);
            onBuyResult = null;
        }
    }

    private void purchaseFailedEvent() {
        Debug.Log("purchaseFailedEvent: " + onProductPurchaseName);
        if (onBuyResult != null) {
            // Clears the callback just as on success, so a later duplicate event reports nothing.
            onBuyResult(false, onProductPurchaseName);
            onBuyResult = null;
        }
    }

    private void purchaseUpdatesRequestFailedEvent() {
        Debug.Log("purchaseUpdatesRequestFailedEvent");
    }

    private void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts) {
        Debug.Log("purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count);
        // Every returned receipt is saved the same way as a new purchase, while revoked SKUs are
        // only counted in the log.
        foreach(AmazonReceipt receipt in receipts) {
            Debug.Log(receipt);
            if (onProductSave != null) {
                onProductSave(receipt.sku, "", 1);
            }
        }
    }

    private void onSdkAvailableEvent(bool isTestMode) {
        Debug.Log("onSdkAvailableEvent. isTestMode: " + isTestMode);
    }

    private void onGetUserIdResponseEvent(string userId) {
        Debug.Log("onGetUserIdResponseEvent: " + userId);
    }
    #endregion
}
