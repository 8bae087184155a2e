/*
 * Moves the object along x at speed units per second, wrapping x into the range from minPos to
 * maxPos.
 */
using UnityEngine;

public class RepeatMove : MonoBehaviour {
	public float minPos, maxPos, speed;
		
	// Update is called once per frame
	public void Update () {
		Vector3 tPosition = transform.position;
		float x = tPosition.x;
		
		x += speed * Time.deltaTime;
		x = repeat(x, minPos, maxPos);
		
		tPosition.x = x;
		transform.position = tPosition;
	}
	
	public static float repeat(float v, float min, float max) {
		// Example: min 2, max 5 and v 6 give Repeat(4, 3) + 2 = 3.
		return Mathf.Repeat(v - min, max - min) + min;
	}
}
