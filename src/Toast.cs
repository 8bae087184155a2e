/*
 * Show instantiates the loaded Toast prefab, sets and commits its text, and adds a DestorySelf
 * component with its delay set to five seconds.
 */
using UnityEngine;

public class Toast : MonoBehaviour {
	public const float duration = 5.0f;

	public tk2dTextMesh message;

	public static Toast Show(string msg) {
		Toast instance = ((GameObject)Instantiate(LocalResources.sharedInstance.load("Toast"))).GetComponent<Toast>();
		instance.show(msg);
		return instance;
	}

	public void show(string msg) {
		message.text = msg;
		message.Commit();
		DestorySelf script = gameObject.AddComponent<DestorySelf>();
		script.delay = duration;
	}	
}
