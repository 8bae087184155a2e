/*
 * Hit-tests a point against an axis-aligned Rect, using x and y relative to the reference
 * transform's position when one is set.
 */
using UnityEngine;
using System;

/*
  以2D克做3D的hit test object 専用
  見た目と裏腹領域は完全な長方形を作る
*/

public class HTO3DRect : HitTestObject3D {
	private Rect frame;
	
	public HTO3DRect(Rect frame)
	:this(null, frame) {
		
	}
	
	public HTO3DRect(Transform refTransform, Rect frame) 
	: base(refTransform) {
		this.frame = frame;
	}
	
	public override bool localHitTest(Vector3 tarPoint) {
		return frame.Contains(tarPoint);
	}
}
