using UnityEngine;

public class ClearPlayerPrefs : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		Debug.Log("here");
		
		// Wipes both PlayerPrefs and SaveController data whenever this object starts.
		PlayerPrefs.DeleteAll();
		SaveController.DeleteAll();
		
	}
	
	public ClearPlayerPrefs ()
	{
	}

	// Update is called once per frame
	void Update () {
	}
}
