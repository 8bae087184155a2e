// Stand-in for the Tapjoy plugin (TapjoyController, TapjoyAndroid, TapjoyAndroidManager): offer wall points, banners, display ads; no network.
using System;
using System.Collections.Generic;

public static class TapjoyController {
	public static List<string> calls = new List<string>();
	static int points;
	
	// The point balance; 0 until a test gives points.
	public static int tapPoints { get { return points; } }
	
	// For tests only: as if the player earned points on the offer wall.
	public static void testGivePoints(int amount) {
		points += amount;
	}
	
	public static void init(string appId, string secretKey) {
		SdkStandIn.Record(calls, "Tapjoy", "init " + appId);
	}
	
	public static void showOffers() {
		SdkStandIn.Record(calls, "Tapjoy", "showOffers");
	}
	
	// The balance is reported on a later frame through TapjoyAndroidManager.getUpdatePointsEvent.
	public static void getTapPoints() {
		SdkStandIn.Record(calls, "Tapjoy", "getTapPoints");
		SdkStandIn.Later(delegate { TapjoyAndroidManager.raiseUpdatePoints(points); });
	}
	
	public static void spendTapPoints(int amount) {
		SdkStandIn.Record(calls, "Tapjoy", "spendTapPoints " + amount);
		points = Math.Max(0, points - amount);
	}
	
	public static void actionComplete(string actionId) {
		SdkStandIn.Record(calls, "Tapjoy", "actionComplete " + actionId);
	}
	
	public static void createBanner(int x, int y) {
		SdkStandIn.Record(calls, "Tapjoy", "createBanner " + x + "," + y);
	}
	
	public static void destroyBanner() {
		SdkStandIn.Record(calls, "Tapjoy", "destroyBanner");
	}
}

public static class TapjoyAndroid {
	public static List<string> calls = new List<string>();
	
	public static void showDisplayAd(int x, int y) {
		SdkStandIn.Record(calls, "TapjoyAndroid", "showDisplayAd " + x + "," + y);
	}
}

public static class TapjoyAndroidManager {
	public static event Action<int> getUpdatePointsEvent;
	public static event Action<string> getUpdatePointsFailedEvent;
	public static event Action getDisplayAdResponseEvent;
	public static event Action<string> getDisplayAdResponseFailedEvent;
	
	internal static void raiseUpdatePoints(int balance) {
		if (getUpdatePointsEvent != null) {
			getUpdatePointsEvent(balance);
		}
	}
	
	// For tests only: a display ad arrived (nothing in the stand-in requests one).
	public static void testDisplayAdResponse() {
		if (getDisplayAdResponseEvent != null) {
			getDisplayAdResponseEvent();
		}
	}
}
