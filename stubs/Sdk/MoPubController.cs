// Stand-in for the MoPub banner plugin wrapper: records and logs banner calls; no ads.
using System.Collections.Generic;
using UnityEngine;

public static class MoPubController {
	public static List<string> calls = new List<string>();
	
	public static void createBanner(Vector2 position) {
		SdkStandIn.Record(calls, "MoPub", "createBanner " + position.x + "," + position.y);
	}
	
	public static void destroyBanner() {
		SdkStandIn.Record(calls, "MoPub", "destroyBanner");
	}
}
