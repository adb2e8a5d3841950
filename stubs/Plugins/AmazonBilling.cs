// Stands in for the Amazon in-app purchasing plugin (AmazonIAP, AmazonIAPManager) and its extended
// binding (AmazonIAPBindingExtender, AmazonIAPExtenderManager): items are offered, every purchase
// answers unpaid (failed) and there is nothing to restore. No key is used.
using System;
using System.Collections.Generic;
using UnityEngine;

// Events the stand-in never raises (nothing here fails, cancels or verifies) are kept for the game's handlers.
#pragma warning disable 0414

public class AmazonItem {
	internal readonly string sku;

	internal AmazonItem(string sku) {
		this.sku = sku;
	}
}

public class AmazonReceipt {
	readonly string id;

	public AmazonReceipt(string sku) {
		id = sku;
	}

	public string sku { get { return id; } }
}

public static class AmazonIAP {
	public static void initiateItemDataRequest(string[] skus) {
		var items = new List<AmazonItem>();
		foreach (string s in skus ?? new string[0]) items.Add(new AmazonItem(s));
		Debug.Log("Amazon IAP: item data for " + items.Count + " sku(s)");
		// The item data is raised before this call returns, with every requested sku listed as
		// available and none unavailable; the plugin asks the store and answers later through the
		// same event.
		AmazonIAPManager.RaiseItemData(new List<string>(), items);
	}

	public static void initiatePurchaseRequest(string sku) {
		Debug.Log("Amazon IAP: purchase of " + sku + " failed (unpaid)");
		// Every purchase fails at once here, whatever the sku; the plugin opens the store's
		// purchase flow and reports its outcome afterwards.
		AmazonIAPManager.RaisePurchaseFailed();
	}
}

public static class AmazonIAPManager {
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	static AmazonIAPManager() {
		Host.Resetting += () => {
			itemDataRequestFailedEvent = null;
			itemDataRequestFinishedEvent = null;
			purchaseFailedEvent = null;
			purchaseSuccessfulEvent = null;
			purchaseUpdatesRequestFailedEvent = null;
			purchaseUpdatesRequestSuccessfulEvent = null;
			onSdkAvailableEvent = null;
			onGetUserIdResponseEvent = null;
		};
	}

	internal static void RaiseItemData(List<string> unavailable, List<AmazonItem> available) {
		if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(unavailable, available);
	}

	internal static void RaisePurchaseFailed() {
		if (purchaseFailedEvent != null) purchaseFailedEvent();
	}
}

public static class AmazonIAPBindingExtender {
	/// <summary>
	/// A fixed id, where the plugin reports the id of the user signed in to the store.
	/// </summary>
	const string localUserId = "local-user";

	public static void Initiate() {
		Debug.Log("Amazon IAP (extended): sdk available");
		AmazonIAPExtenderManager.RaiseSdkAvailable(true);
	}

	public static void initiateGetUserIdRequest() {
		Debug.Log("Amazon IAP (extended): user id " + localUserId);
		AmazonIAPExtenderManager.RaiseUserId(localUserId);
	}

	public static void initiateItemDataRequest(string[] skus) {
		var available = new List<string>(skus ?? new string[0]);
		Debug.Log("Amazon IAP (extended): item data for " + available.Count + " sku(s)");
		AmazonIAPExtenderManager.RaiseItemData(new List<string>(), available);
	}

	public static void initiatePurchaseRequest(string sku) {
		Debug.Log("Amazon IAP (extended): purchase of " + sku + " failed (unpaid)");
		AmazonIAPExtenderManager.RaisePurchaseFailed("FAILED");
	}

	public static void initiatePurchaseUpdates() {
		Debug.Log("Amazon IAP (extended): purchase updates, nothing to restore");
		// Always an empty receipt list, so nothing is ever restored.
		AmazonIAPExtenderManager.RaisePurchaseUpdates(new List<string>());
	}
}

public static class AmazonIAPExtenderManager {
	public static event Action<string> onGetUserIdResponseSuccessful;
	public static event Action onItemDataRequestUserFailed;
	public static event Action<List<string>, List<string>> onItemDataRequestUserSuccessful;
	public static event Action onPurchaseUpdatesUserResponseFailed;
	public static event Action<List<string>> onPurchaseUpdatesUserResponseSuccessful;
	public static event Action<string> onPurchaseUserResponseFailed;
	public static event Action<string, string> onPurchaseUserResponseSuccessful;
	public static event Action<bool> onSdkAvailableUser;

	static AmazonIAPExtenderManager() {
		Host.Resetting += () => {
			onGetUserIdResponseSuccessful = null;
			onItemDataRequestUserFailed = null;
			onItemDataRequestUserSuccessful = null;
			onPurchaseUpdatesUserResponseFailed = null;
			onPurchaseUpdatesUserResponseSuccessful = null;
			onPurchaseUserResponseFailed = null;
			onPurchaseUserResponseSuccessful = null;
			onSdkAvailableUser = null;
		};
	}

	internal static void RaiseSdkAvailable(bool available) {
		if (onSdkAvailableUser != null) onSdkAvailableUser(available);
	}

	internal static void RaiseUserId(string userId) {
		if (onGetUserIdResponseSuccessful != null) onGetUserIdResponseSuccessful(userId);
	}

	internal static void RaiseItemData(List<string> unavailable, List<string> available) {
		if (onItemDataRequestUserSuccessful != null) onItemDataRequestUserSuccessful(unavailable, available);
	}

	internal static void RaisePurchaseFailed(string error) {
		if (onPurchaseUserResponseFailed != null) onPurchaseUserResponseFailed(error);
	}

	internal static void RaisePurchaseUpdates(List<string> receipts) {
		if (onPurchaseUpdatesUserResponseSuccessful != null) onPurchaseUpdatesUserResponseSuccessful(receipts);
	}
}
