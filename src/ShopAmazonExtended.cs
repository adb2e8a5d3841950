/*
 * Runs in-app purchases through AmazonIAPBindingExtender, whose results come back as static events
 * on AmazonIAPExtenderManager. The constructor stores the save callback and calls Initialize,
 * which subscribes the handlers, starts the SDK and requests user and item data for three product
 * ids. Purchases are sent only after item data has arrived. Purchased and restored receipts are
 * both passed to onProductSave. onBuyResult is told the outcome once and then cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopAmazonExtended : Shop
{
	/// <summary>
	/// Starts false and is set true by the first successful item data response; nothing sets it
	/// back.
	/// </summary>
	bool billingSupported;
	
	public ShopAmazonExtended(ShopSystem.OnProductSave onProductSave)
	{
		Debug.Log("using amazon shop extended");
		this.onProductSave = onProductSave;
		Initialize();
	}
	
	public override void Initialize()
	{
		AddPurchaseListener();
		AddRestoreListener();

		Debug.Log("initiate amazon shop HM");
		
		AmazonIAPBindingExtender.Initiate();
		AmazonIAPBindingExtender.initiateGetUserIdRequest();

		string[] ids = {ProductIdentifiers.LEVELUNLOCKER, ProductIdentifiers.UNLIMITEDJUMPS, ProductIdentifiers.SEASON4};
		
		AmazonIAPBindingExtender.initiateItemDataRequest(ids);
	}
	
	public override void Deinitialize()
	{
		RemovePurchaseListener();
		RemoveRestoreListener();
	}
	
	public override void Update()
	{
		
	}
	
	public override void Purchase(string identifier, int quantity, ShopSystem.OnProductPurchase buttonEnableCallback, ShopSystem.OnProductPurchase buyResultCallback)
	{
		onProductPurchaseName = identifier;
		onProductPurchase = buttonEnableCallback;
		// Without billing support no request is sent and onBuyResult is left as it was, so the buy
		// result callback never hears about this call.
		if(billingSupported)
		{
			onBuyResult = buyResultCallback;
			AmazonIAPBindingExtender.initiatePurchaseRequest(identifier);
		}
		
		// The button callback is always called with false right away, whether or not a request was
		// sent.
		if(onProductPurchase != null)
		{
			onProductPurchase(false, onProductPurchaseName);
		}
	}
	
    public override void RestoreItems()
    {
        AmazonIAPBindingExtender.initiatePurchaseUpdates();
    }

   #region Purchase events

    /// <summary>
    /// The events are static, so they keep this instance reachable until RemovePurchaseListener,
    /// called from Deinitialize, removes each handler added here.
    /// </summary>
    public override void AddPurchaseListener()
    {
		AmazonIAPExtenderManager.onItemDataRequestUserFailed += itemDataRequestFailedEvent;
		AmazonIAPExtenderManager.onItemDataRequestUserSuccessful += itemDataRequestFinishedEvent;
		AmazonIAPExtenderManager.onPurchaseUserResponseFailed += purchaseFailedEvent;
		AmazonIAPExtenderManager.onPurchaseUserResponseSuccessful += purchaseSucceededEvent;
		AmazonIAPExtenderManager.onPurchaseUpdatesUserResponseFailed += purchaseUpdatesRequestFailedEvent;
		AmazonIAPExtenderManager.onPurchaseUpdatesUserResponseSuccessful += purchaseUpdatesRequestSuccessfulEvent;
		AmazonIAPExtenderManager.onSdkAvailableUser += onSdkAvailableEvent;
		AmazonIAPExtenderManager.onGetUserIdResponseSuccessful += onGetUserIdResponseEvent;
	}
	
	public override void RemovePurchaseListener() 
	{
		AmazonIAPExtenderManager.onItemDataRequestUserFailed -= itemDataRequestFailedEvent;
		AmazonIAPExtenderManager.onItemDataRequestUserSuccessful -= itemDataRequestFinishedEvent;
		AmazonIAPExtenderManager.onPurchaseUserResponseFailed -= purchaseFailedEvent;
		AmazonIAPExtenderManager.onPurchaseUserResponseSuccessful -= purchaseSucceededEvent;
		AmazonIAPExtenderManager.onPurchaseUpdatesUserResponseFailed -= purchaseUpdatesRequestFailedEvent;
		AmazonIAPExtenderManager.onPurchaseUpdatesUserResponseSuccessful -= purchaseUpdatesRequestSuccessfulEvent;
		AmazonIAPExtenderManager.onSdkAvailableUser -= onSdkAvailableEvent;
		AmazonIAPExtenderManager.onGetUserIdResponseSuccessful -= onGetUserIdResponseEvent;
	}
	
	public override void AddRestoreListener()
	{
		
	}
	
    public override void RemoveRestoreListener()
	{
		
	}

    private void itemDataRequestFailedEvent()
    {
        Debug.Log("itemDataRequestFailedEvent");
    }

    private void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<string> availableItems)
    {
		// Billing counts as supported on any successful response, even when every requested sku is
		// unavailable, for example 3 unavailable and 0 available.
		billingSupported = true;
        Debug.Log("itemDataRequestFinishedEvent. unavailable skus: " +  unavailableSkus.Count + ", avaiable items: " + availableItems.Count);
    }

    private void purchaseSucceededEvent(string error, string receipt)
    {
        Debug.Log("purchaseSucceededEvent: " + receipt);
		if(onProductSave!=null)
		{
			// The receipt goes in as the first argument, with "" and a quantity of 1.
			onProductSave(receipt, "", 1);
		}
		
		if(onBuyResult!=null)
		{
			onBuyResult(true, onProductPurchaseName);
			// Cleared after one call so a later event does not report this purchase again.
			onBuyResult = null;
		}
		
    }

    private void purchaseFailedEvent(string error)
    {
		Debug.Log ("purchaseFailedEvent: "+onProductPurchaseName+ " "+error);
		if(onBuyResult!=null)
		{
			onBuyResult(false, onProductPurchaseName);
			onBuyResult = null;
		}
	}

    private void purchaseUpdatesRequestFailedEvent()
    {
        Debug.Log("purchaseUpdatesRequestFailedEvent");
    }

    private void purchaseUpdatesRequestSuccessfulEvent(List<string> receipts)
    {
        Debug.Log("purchaseUpdatesRequestSuccessfulEvent ");
        // Each restored receipt is saved exactly like a new purchase; onBuyResult is not involved.
        foreach (var r in receipts)
        {
            Debug.Log(r);
            if (onProductSave != null)
            {
                onProductSave(r, "", 1);
            }
        }
    }

    private void onSdkAvailableEvent(bool isTestMode)
    {
        Debug.Log("onSdkAvailableEvent. isTestMode: " + isTestMode);
    }

    private void onGetUserIdResponseEvent(string userId)
    {
        Debug.Log("onGetUserIdResponseEvent: " + userId);
    }

    #endregion
}
