/*
 * Creates a banner at (0, 0) on enable and destroys it on destroy.
 */
using UnityEngine;

public class ShowTapjoyBanner : MonoBehaviour {

	protected void OnEnable() {
		TapjoyController.createBanner(0, 0);
	}
	
	protected void OnDestroy() {
		TapjoyController.destroyBanner();		
	}
}
