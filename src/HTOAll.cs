/*
 * A hit-test object whose test always succeeds, so it claims every point.
 */
using UnityEngine;

/*
  以2D克做3D的hit test object 専用
  	ハードコーディックで画面全部をヒットできるのは此の機能
*/

public class HTOAll : HitTestObject3D {
	
	public HTOAll()
	:this(null) {
		
	}
	
	public HTOAll(Transform refTransform) 
	: base(refTransform) {
		
	}
	
	public override bool localHitTest(Vector3 localPoint) {
		return true;
	}
}
