/*
 * Waits one fixed-update step, then switches to firstScene and calls GameDelegate's
 * OnLevelWasLoaded directly.
 */
using UnityEngine;
using System.Collections;

public class StartScene : MonoBehaviour {
	public string firstScene;

	// Use this for initialization
	void Start () {
		StartCoroutine(delayLoadFirstScene());
	}
	
	IEnumerator delayLoadFirstScene () {
		yield return new WaitForFixedUpdate();
		NavigationController.sharedInstance.goScene(firstScene);
		GameDelegate.sharedInstance.OnLevelWasLoaded();
	}
}
