/*
 * Removes either its whole GameObject or only its renderer together with this component, either in
 * Start or after a delay in seconds run by a coroutine.
 */
using UnityEngine;
using System.Collections;

public class DestorySelf : MonoBehaviour {
	public enum DestroyType {
		DT_GameObject,
		DT_Renderer,
	};
		
	public DestroyType destroyType = DestroyType.DT_GameObject;
	
	public float delay = 0.0f;
	
	// Use this for initialization
	void Start () {
		// A delay of zero or less destroys in Start itself.
		if(delay > 0.0f) {
			StartCoroutine(delayDestroy());
		}
		else {
			destory();
		}
	}
	
	IEnumerator delayDestroy() {
		yield return new WaitForSeconds(delay);
		
		destory();
	}
	
	void destory() {
		switch(destroyType)  {
		case DestroyType.DT_GameObject:
			Destroy(gameObject);
			break;
		case DestroyType.DT_Renderer:
			Destroy(renderer);
			Destroy(this);
			break;
		}
	}
}
