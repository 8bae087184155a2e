// Stand-in for the Flurry analytics plugin wrapper: records and logs sessions and events; nothing is sent.
using System.Collections.Generic;

public static class FlurryController {
	public static List<string> calls = new List<string>();
	
	public static void onStartSession() {
		SdkStandIn.Record(calls, "Flurry", "onStartSession");
	}
	
	public static void onEndSession() {
		SdkStandIn.Record(calls, "Flurry", "onEndSession");
	}
	
	public static void setContinueSessionMillis(long millis) {
		SdkStandIn.Record(calls, "Flurry", "setContinueSessionMillis " + millis);
	}
	
	public static void LogEvent(string eventName) {
		SdkStandIn.Record(calls, "Flurry", "LogEvent " + eventName);
	}
	
	public static void LogEvent(string eventName, string key, string value) {
		SdkStandIn.Record(calls, "Flurry", "LogEvent " + eventName + " " + key + "=" + value);
	}
}
