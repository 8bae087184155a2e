/*
 * Circle hit test: the target's z is replaced by the center's, so only x and y distance is
 * compared, with the edge counting as a hit.
 */
using UnityEngine;
	
public class HTO3DCircle : HitTestObject3D {
	public Vector3 center;
	public float radius;
	
	public HTO3DCircle(Vector3 center, float radius) : this (null, center, radius) {
		
	}
	public HTO3DCircle(Transform refTransform, Vector3 center, float radius): base(refTransform) {
		this.center = center;
		this.radius = radius;
	}
	public override bool localHitTest(Vector3 tarPoint) {
		tarPoint.z = center.z;
		return Vector3.Distance(tarPoint, center) <= radius;
	}
}
