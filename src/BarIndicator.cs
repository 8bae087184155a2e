/*
 * Scales an HP bar sprite along x by a fraction of the scale saved in Start, and uses a second
 * sprite to animate changes between two values.
 */
using UnityEngine;

public class BarIndicator : MonoBehaviour {
	public tk2dSprite hpBar;
	public tk2dSprite hpBarAnim;
	
	protected Vector3 hpBarScale; /* hpBarAnim, hpBarは初期状態にspriteのscaleとする! */
		
	// Use this for initialization
	public void Start () {
		hpBarScale = hpBar.scale; /* Scaleを保存 */
	}
	
	public Vector3 getScale(float index) {
		Vector3 s = hpBarScale;
		s.x *= index;
		return s;
	}
	
	// index 0~1
	public void setIndex(float index) {
		hpBar.scale = getScale(index);
	}
	
	/// <summary>
	/// On a drop, the main bar jumps to the new value and the anim bar shrinks from the old one
	/// over 0.5 seconds; on a rise, both start at the old value and the main bar grows to the new
	/// one.
	/// </summary>
	public void setIndexAnimated(float preIndex, float index) {
		if(preIndex > index) {
			hpBar.scale = getScale(index);
			hpBarAnim.scale = getScale(preIndex);
			SpriteScaleAnimationPlayer.create(hpBarAnim, 0.5f, getScale(index));
		}
		else {
			hpBarAnim.scale = getScale(preIndex);
			hpBar.scale = getScale(preIndex);
			SpriteScaleAnimationPlayer.create(hpBar, 0.5f, getScale(index));
		}
	}

}
