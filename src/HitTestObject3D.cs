/*
 * Base for world-space hit-test shapes. A screen point is converted with
 * Utility.ScreenToWorldPoint, offset by the reference transform's position when one is set, and
 * passed to the subclass's localHitTest.
 */
using UnityEngine;

/*
  以2D克做3D的hit test object 架空親玉
*/

public abstract class HitTestObject3D : HitTestObject {
	protected Transform refTransform;
	
	public HitTestObject3D() 
	:this(null) {
		
	}
	
	public HitTestObject3D(Transform refTransform) {
		this.refTransform = refTransform;
	}
	
	public override bool hitTest(Vector2 point) {
		Vector3 worldPoint = Utility.ScreenToWorldPoint(point);
		return hitTest(worldPoint);
	}
	
	public virtual bool hitTest(Vector3 tarPoint) {
		if(refTransform == null) return localHitTest(tarPoint);
		return localHitTest(tarPoint - refTransform.position);
	}
	
	public abstract bool localHitTest(Vector3 localPoint);
}
