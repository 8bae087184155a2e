/*
 * Tweens a sprite's scale linearly to a target over a duration, then sets the exact target and
 * removes itself; create stops any existing tween first, and stop cancels one, leaving the current
 * scale.
 */
using UnityEngine;

public class SpriteScaleAnimationPlayer : MonoBehaviour
{
	public tk2dSprite sprite;
	public float duration;
	public Vector3 toScale;
	protected Vector3 fromScale;
	protected float startTime;
	
	public static SpriteScaleAnimationPlayer create(tk2dSprite sprite, float duration, Vector3 toScale)
	{
		stop(sprite);
		
		SpriteScaleAnimationPlayer component = sprite.gameObject.AddComponent<SpriteScaleAnimationPlayer>();
		component.sprite = sprite;
		component.duration = duration;
		component.toScale = toScale;
		
		return component;
	}
	
	public static void stop(tk2dSprite sprite)
	{
		SpriteScaleAnimationPlayer component = sprite.gameObject.GetComponent<SpriteScaleAnimationPlayer>();
		
		if(component != null)
			GameObject.Destroy(component);
	}
	
	protected void Start()
	{
		fromScale = sprite.scale;
		startTime = Time.time;
	}
	
	protected void Update()
	{
		// E.g. duration 2 with 0.5 s elapsed gives ratio 0.25, a quarter of the way.
		float ratio = (Time.time - startTime) / duration;
		
		if(ratio >= 1f)
		{
			sprite.scale = toScale;
			GameObject.Destroy(this);
			return;
		}
		
		sprite.scale = Vector3.Lerp(fromScale, toScale, ratio);
	}
}
