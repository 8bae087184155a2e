// Stand-in for the store plugin wrapper StoreKitController and iOS StoreKitManager: payments allowed, every purchase fails unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class StoreKitController {
	public static List<string> calls = new List<string>();
	public static bool CanMakePayments = true;
	public static bool AndroidCanMakePayments = true;
	
	public static void init() {
		SdkStandIn.Record(calls, "StoreKit", "init");
	}
	
	public static void canMakePayments() {
		SdkStandIn.Record(calls, "StoreKit", "canMakePayments");
	}
	
	// On a later frame the platform's store reports the purchase failed, unless a test made it succeed first.
	public static void purchaseProduct(string productId, int quantity) {
		SdkStandIn.Record(calls, "StoreKit", "purchaseProduct " + productId + " " + quantity);
		List<string> pending = SdkStandIn.current.pendingPurchases;
		pending.Add(productId);
		SdkStandIn.Later(delegate {
			if (!pending.Remove(productId)) {
				return;
			}
			string error = "No store in the stand-in: " + productId + " not paid";
			if (Application.platform == RuntimePlatform.Android) {
				IABAndroidManager.raiseFailed(error);
			} else {
				StoreKitManager.raiseFailed(error);
			}
		});
	}
}

public static class StoreKitManager {
	public static event Action<string, string, int> purchaseSuccessful;
	public static event Action<string> purchaseFailed;
	public static event Action<string> purchaseCancelled;
	
	internal static void raiseFailed(string error) {
		if (purchaseFailed != null) {
			purchaseFailed(error);
		}
	}
	
	// For tests only: the store reports productId paid (a pending request for it then gets no failure).
	public static void testMakePurchaseSucceed(string productId) {
		SdkStandIn.current.pendingPurchases.Remove(productId);
		if (purchaseSuccessful != null) {
			purchaseSuccessful(productId, "", 1);
		}
	}
	
	// For tests only: the player cancels the pending purchase of productId (it then gets no failure).
	public static void testCancelPurchase(string productId) {
		SdkStandIn.current.pendingPurchases.Remove(productId);
		if (purchaseCancelled != null) {
			purchaseCancelled(productId);
		}
	}
}
