/*
 * Supplies a second lazily created GetGPPanel singleton, loaded from its own prefab and named
 * GetSCGPPanel, held apart from GetGPPanel's instance.
 */
using UnityEngine;

public class GetSCGPPanel : MonoBehaviour {
	protected static GetGPPanel _sharedInstance;
	
    public static GetGPPanel sharedInstance {
        get {
            if(_sharedInstance == null) {
                _sharedInstance = ((GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load("GetSCGPPanel"))).GetComponent<GetGPPanel>();
            }
            _sharedInstance.name = "GetSCGPPanel";
            return _sharedInstance;
        }
    }
	
	public static void Show () {
		sharedInstance.show();
	}
}
