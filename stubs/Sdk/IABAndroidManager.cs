// Stand-in for the Android in-app billing plugin's IABAndroidManager events (requests go through StoreKitController).
using System;

public static class IABAndroidManager {
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string> purchaseCancelledEvent;
	
	internal static void raiseFailed(string error) {
		if (purchaseFailedEvent != null) {
			purchaseFailedEvent(error);
		}
	}
	
	// For tests only: billing reports productId bought (a pending request for it then gets no failure).
	public static void testMakePurchaseSucceed(string productId) {
		SdkStandIn.current.pendingPurchases.Remove(productId);
		if (purchaseSucceededEvent != null) {
			purchaseSucceededEvent(productId);
		}
	}
}
