/*
 * Connects the shop to Android in-app billing through the IABAndroid plugin. The constructor keeps
 * the product-save callback and calls Initialize, which subscribes the handlers below to
 * IABAndroidManager events and starts billing with the developer key. Deinitialize removes the
 * same handlers and stops the service. Purchase and RestoreItems reach the plugin only once the
 * billing-supported event has set the flag, and purchase outcomes arrive later through the
 * handlers, which report to the stored callbacks.
 */
using UnityEngine;

public class ShopAndroid : Shop {
	
	private bool billingSupported;
	private string androidDeveloperKey = "YOUR_ANDROID_BILLING_PUBLIC_KEY";
	
	public ShopAndroid (ShopSystem.OnProductSave onProductSave)
	{
		this.onProductSave = onProductSave;
		
		Initialize();
	}
	
	/// <summary>
	/// buy item
	/// </summary>
	/// <param name='identifier'>
	/// Identifier.
	/// </param>
	/// <param name='quantity'>
	/// Quantity.
	/// </param>
	/// <param name='buttonEnableCallback'>
	/// Button enable callback.
	/// </param>
	/// <param name='buyResultCallback'>
	/// Buy result callback.
	/// </param>
	public override void Purchase(
		string identifier, 
		int quantity, 
		ShopSystem.OnProductPurchase buttonEnableCallback, 
		ShopSystem.OnProductPurchase buyResultCallback)
	{
		onProductPurchaseName = identifier;
		this.onProductPurchase = buttonEnableCallback;
		// If the billing-supported event has not arrived yet, or it reported false, no purchase
		// starts and no result callback is kept. The caller then gets only the immediate button
		// call below.
		if (billingSupported)
		{
			this.onBuyResult = buyResultCallback;
			IABAndroid.purchaseProduct(identifier);
		}
		
		// When the button callback is set, it gets false right after the request, whatever the
		// billing state.
		if (this.onProductPurchase != null)
		{
			this.onProductPurchase(false, onProductPurchaseName);
		}
	}
	
	/// <summary>
	/// restore all items
	/// </summary>
	public override void RestoreItems()
	{
		if (billingSupported)
		{
			IABAndroid.restoreTransactions();
		}
	}
	
	// register event handler
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Initialize()
	{
		// C# events accept the same handler more than once, so calling Initialize again without
		// Deinitialize makes each billing event run its handler twice.
		AddPurchaseListener();
		AddRestoreListener();
		IABAndroid.init(androidDeveloperKey);
	}
	
	// unregister event handler
	
	/// <summary>
	/// Deinitialize shopping system.
	/// </summary>
	public override void Deinitialize()
	{
		RemovePurchaseListener();
		RemoveRestoreListener();
		IABAndroid.stopBillingService();
	}
	
	public override void AddPurchaseListener()
	{
		IABAndroidManager.billingSupportedEvent += billingSupportedEvent;
		IABAndroidManager.purchaseSucceededEvent += purchaseSucceededEvent;
		IABAndroidManager.purchaseCancelledEvent += purchaseCancelledEvent;
		IABAndroidManager.purchaseFailedEvent += purchaseFailedEvent;
		IABAndroidManager.purchaseSignatureVerifiedEvent += purchaseSignatureVerifiedEvent;
	}
	
	public override void RemovePurchaseListener()
	{
		IABAndroidManager.billingSupportedEvent -= billingSupportedEvent;
		IABAndroidManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelledEvent;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailedEvent;
		IABAndroidManager.purchaseSignatureVerifiedEvent -= purchaseSignatureVerifiedEvent;
	}
	
	public override void AddRestoreListener()
	{
		IABAndroidManager.transactionsRestoredEvent += transactionsRestoredEvent;
		IABAndroidManager.transactionRestoreFailedEvent += transactionRestoreFailedEvent;
	}
	
	public override void RemoveRestoreListener()
	{
		IABAndroidManager.transactionsRestoredEvent -= transactionsRestoredEvent;
		IABAndroidManager.transactionRestoreFailedEvent -= transactionRestoreFailedEvent;
	}
	
	// event handler
	private void billingSupportedEvent(bool isSupported)
	{
		billingSupported = isSupported;
	}
	
	private void purchaseSucceededEvent(string productId)
	{
		if (onProductSave != null)
		{
			// The product is saved under the identifier from the event, with an empty second
			// argument and a count of 1. The result callback instead receives the name stored by
			// Purchase.
			onProductSave(productId, "", 1);
		}
		
		if (onBuyResult != null)
		{
			onBuyResult(true, onProductPurchaseName);
			// Clearing the callback lets it fire at most once per Purchase; a later success still
			// saves the product but reports to no one.
			onBuyResult = null;
		}
	}
	
	private void purchaseCancelledEvent(string productId)
	{
		if (onBuyResult != null)
		{
			onBuyResult(false, onProductPurchaseName);
			onBuyResult = null;
		}
	}
	
	private void purchaseFailedEvent(string productId)
	{
		if (onBuyResult != null)
		{
			onBuyResult(false, onProductPurchaseName);
			onBuyResult = null;
		}
	}
	
	// restore event handler
	private void purchaseRestoreSucceededEvent(string productId)
	{
		if (onProductSave != null)
		{
			onProductSave(productId, "", 1);
		}
	}
	
	private void purchaseRestoreCancelledEvent(string productId)
	{
	}
	
	private void purchaseRestoreFailedEvent(string productId)
	{
	}
	
	private void transactionsRestoredEvent()
	{
	}
	
	private void transactionRestoreFailedEvent(string error)
	{
	}
	
	private void purchaseSignatureVerifiedEvent(string signedData, string signature)
	{
	}
}
