/*
 * Flashes a sprite fully white, fades it to transparent over 0.2 seconds, and shakes the current
 * stage's camera for 0.2 seconds.
 */
using UnityEngine;

public class BeingDamagedVFX : MonoBehaviour
{
	public const float spriteShowDuration = 0.1f;
	
	public tk2dSprite sprite;
	protected float startTime;
	
	public void show()
	{
		sprite.color = Color.white;
		
		SpriteColorAnimationPlayer.create(sprite, 0.2f, new Color(1f, 1f, 1f, 0f));
		
		// Shake camera.
		GameDelegate.currentStage.shakeCamera(true, new Vector2(0.05f, 0.05f), 0.2f);
	}
}
