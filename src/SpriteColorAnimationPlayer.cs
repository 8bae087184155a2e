/*
 * Fades a sprite's color linearly to a target over a duration, then sets the exact target and
 * removes itself; create replaces any existing fade on the same object.
 */
using UnityEngine;

public class SpriteColorAnimationPlayer : MonoBehaviour
{
	public tk2dSprite sprite;
	public float duration;
	public Color toColor;
	protected Color fromColor;
	protected float startTime;
	
	public static SpriteColorAnimationPlayer create(tk2dSprite sprite, float duration, Color toColor)
	{
		SpriteColorAnimationPlayer component = sprite.gameObject.GetComponent<SpriteColorAnimationPlayer>();
		
		// Remove the existing component.
		GameObject.Destroy(component);
		
		component = sprite.gameObject.AddComponent<SpriteColorAnimationPlayer>();
		component.sprite = sprite;
		component.duration = duration;
		component.toColor = toColor;
		
		return component;
	}
	
	protected void Start()
	{
		// The start color is read on the first frame, so it is whatever color the sprite has then.
		fromColor = sprite.color;
		startTime = Time.time;
	}
	
	protected void Update()
	{
		float ratio = (Time.time - startTime) / duration;
		
		if(ratio >= 1f)
		{
			sprite.color = toColor;
			GameObject.Destroy(this);
			return;
		}
		
		sprite.color = Color.Lerp(fromColor, toColor, ratio);
	}
}
