// Stands in for the Android in-app billing plugin (IABAndroid, IABAndroidManager): billing is
// supported, every purchase answers unpaid unless a test marked the product paid. No key is used.
using System;
using System.Collections.Generic;
using UnityEngine;

// Events the stand-in never raises (nothing here fails, cancels or verifies) are kept for the game's handlers.
#pragma warning disable 0414

public static class IABAndroid {
	static readonly HashSet<string> paid = new HashSet<string>();

	static IABAndroid() {
		Host.Resetting += () => paid.Clear();
	}

	// Test-only: only a test's own call may use this; nothing in the game or the stand-ins marks paid.
	public static void MarkPaid(string productId) {
		paid.Add(productId);
	}

	public static void init(string publicKey) {
		Debug.Log("Billing: service started, billing supported");
		IABAndroidManager.RaiseBillingSupported(true);
	}

	public static void purchaseProduct(string productId) {
		if (paid.Contains(productId)) {
			Debug.Log("Billing: purchase of " + productId + " succeeded");
			IABAndroidManager.RaisePurchaseSucceeded(productId);
		} else {
			Debug.Log("Billing: purchase of " + productId + " failed (unpaid)");
			IABAndroidManager.RaisePurchaseFailed(productId);
		}
	}

	public static void restoreTransactions() {
		var ids = new List<string>(paid);
		ids.Sort(StringComparer.Ordinal);
		Debug.Log("Billing: restoring " + ids.Count + " paid product(s)");
		foreach (string id in ids) IABAndroidManager.RaisePurchaseSucceeded(id);
		IABAndroidManager.RaiseTransactionsRestored();
	}

	public static void stopBillingService() {
		Debug.Log("Billing: service stopped");
	}
}

public static class IABAndroidManager {
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string, string> purchaseSignatureVerifiedEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;

	static IABAndroidManager() {
		Host.Resetting += () => {
			billingSupportedEvent = null;
			purchaseSucceededEvent = null;
			purchaseCancelledEvent = null;
			purchaseFailedEvent = null;
			purchaseSignatureVerifiedEvent = null;
			transactionsRestoredEvent = null;
			transactionRestoreFailedEvent = null;
		};
	}

	internal static void RaiseBillingSupported(bool supported) {
		if (billingSupportedEvent != null) billingSupportedEvent(supported);
	}

	internal static void RaisePurchaseSucceeded(string productId) {
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(productId);
	}

	internal static void RaisePurchaseFailed(string productId) {
		if (purchaseFailedEvent != null) purchaseFailedEvent(productId);
	}

	internal static void RaiseTransactionsRestored() {
		if (transactionsRestoredEvent != null) transactionsRestoredEvent();
	}
}
