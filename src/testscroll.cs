/*
 * Drives a ScrollBar2 with the mouse: while the left button is held it scrolls by each frame's
 * world movement, and on release it passes that movement divided by Time.deltaTime as the fling
 * speed.
 */
using UnityEngine;

public class testscroll : MonoBehaviour {
	
	public ScrollBar2 scrollBar;

	//Vector3? defined as System.Nullable<UnityEngine.Vector3>
	private Vector3? prevPos = null;
	
	void Update () {
			
		Vector3 position = Camera.main.ScreenToWorldPoint(
			new Vector3(Input.mousePosition.x,Input.mousePosition.y,10)
			);
		
		if(Input.GetMouseButton(0)){
			if(prevPos != null){
				scrollBar.scroll(position - prevPos.Value);
			}
			
			prevPos = position;
		}else{
			if(prevPos != null){
				scrollBar.endScrolling((position - prevPos.Value) / Time.deltaTime);
				Debug.Log(position - prevPos.Value);
				Debug.Log(Time.deltaTime);
				
				prevPos = null;
			}
		}
	}
}
