/*
 * Tests whether a point lies within width of a line segment in the xy plane, shaped like a
 * capsule. The segment is rotated onto the +y axis, so the test reduces to an x bound inside the
 * span and a distance to the two end points outside it.
 */
using UnityEngine;
using System;

/*
  以2D克做3D的hit test object 専用Line
  見た目と裏腹領域は完全なフレーム(細長い長方形)を作る
*/

public class HTO3DLine : HitTestObject3D {
	private float width;
	private float distant;
	private Vector3 origin;
	private Quaternion rotation;
	
	public HTO3DLine(Vector3 fromPoint, Vector3 toPoint, float width)
	:this(null, fromPoint, toPoint, width) {
		
	}
	
	public HTO3DLine(Transform refTransform, Vector3 fromPoint, Vector3 toPoint, float width)
	: base(refTransform) {
		this.width = width;
		fromPoint.z = 0.0f;
		toPoint.z = 0.0f;
		this.distant = Vector3.Distance(fromPoint, toPoint);
		// A zero-length segment gives no direction to rotate, so it is rejected.
		if(distant == 0.0f) {
			throw new Exception("Zero length line");
		}
		origin = fromPoint;
		toPoint -= origin;
		
		// After this rotation the start maps to the origin and the end to (0, distant, 0).
		rotation = Quaternion.FromToRotation(toPoint, new Vector3(0,1,0));
	}
	
	public override bool localHitTest(Vector3 point) {
		Vector3 lfP = new Vector3(point.x, point.y, 0.0f);
		Vector3 vfP = rotation * (lfP - origin);
		if(vfP.y >= 0.0f && vfP.y <= distant) {
			return Mathf.Abs(vfP.x) <= width;
		}
		else {
			return Vector3.Distance(vfP, Vector3.zero) <= width || Vector3.Distance(vfP, new Vector3(0.0f, distant, 0.0f)) <= width; 
		}
	}
}
