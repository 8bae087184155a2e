/*
 * Keeps a single AdController alive across scene loads and listens for Android Tapjoy display-ad
 * responses. On success it shows the banner at the static TapjoyBannerX/TapjoyBannerY position; on
 * failure it logs the error.
 */
using UnityEngine;

public class AdController : MonoBehaviour {

	public enum ADType{
		iAD,
		ADMob,
		TapjoyBanner,
		None
	}
	
	public static bool CanShowSameADType = false;
	public static float TapjoyBannerX = 80f;
	public static float TapjoyBannerY = 0f;
	
	public static AdController.ADType CurrentADType = AdController.ADType.None;
	
	void Awake(){
		// FindObjectsOfType counts this instance too, so a result above 1 means another controller
		// already exists; this one destroys itself before subscribing.
		if (FindObjectsOfType(typeof(AdController)).Length > 1)
		{
			Debug.LogWarning("More than 1 ad controller, delete self one");
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);

        TapjoyAndroidManager.getDisplayAdResponseEvent += tapjoyAndroidGetDisplayAdSuccess;
        TapjoyAndroidManager.getDisplayAdResponseFailedEvent += tapjoyAndroidGetDisplayAdFail;

	}
	
	private void tapjoyAndroidGetDisplayAdSuccess()
	{
		// The int casts truncate, so 80.7 becomes 80.
		TapjoyAndroid.showDisplayAd((int)TapjoyBannerX, (int)TapjoyBannerY);
	}

	
	private void tapjoyAndroidGetDisplayAdFail(string error)
	{
		Debug.Log("Failed to get Tapjoy ad: " + error);
	}
	
}
