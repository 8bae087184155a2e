/*
 * Plays a SpriteAnimationDef on a tk2dSprite as a component on the sprite's game object. create
 * removes any previous player, adds a new one and applies the first frame at once when its time is
 * zero; Update then applies each frame's sprite and color once the elapsed time reaches that
 * frame's time, and after the last frame either loops or destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Player of sprite animation definition defined as SpriteAnimationDef.
/// </summary>

public class SpriteAnimationDef
{
	public bool isLoop;
	public List<SpriteAnimationFrame> frames;
}

public class SpriteAnimationPlayer : MonoBehaviour
{
	public tk2dSprite sprite;
	public SpriteAnimationDef def;
	
	protected int currentIndex;
	protected float startTime;
	protected int initSpriteId;
	
	
	//	static function
	public static SpriteAnimationPlayer create(tk2dSprite sprite, SpriteAnimationDef def)
	{
		stop(sprite);
		
		SpriteAnimationPlayer player = sprite.gameObject.AddComponent<SpriteAnimationPlayer>();
		player.sprite = sprite;
		player.def = def;
		
		if(def.frames[0].time == 0f)
			player.setFrame(def.frames[0]);
		
		return player;
	}
	
	public static void stop(tk2dSprite sprite)
	{
		SpriteAnimationPlayer component = sprite.gameObject.GetComponent<SpriteAnimationPlayer>();
		
		if(component != null)
			GameObject.Destroy(component);
	}
	
	
	//	protected function
	protected void Start()
	{
		startTime = Time.time;
		
		if(sprite == null)
			sprite = gameObject.GetComponent<tk2dSprite>();
		
		// Captured when Start runs, after create may already have applied the first frame; each
		// loop restores it.
		initSpriteId = sprite.spriteId;
	}
	
	protected void Update()
	{
		SpriteAnimationFrame frame = def.frames[currentIndex];
		// At most one frame is applied per Update call, so frames due together are applied over
		// successive updates.
		if(Time.time - startTime >= frame.time)
		{
			setFrame(frame);
			sprite.color = frame.color;
			currentIndex++;
		}
		
		if(currentIndex == def.frames.Count)
		{
			if(def.isLoop)
			{
				currentIndex = 0;
				startTime = Time.time;
				sprite.spriteId = initSpriteId;
			}
			else
			{
				GameObject.Destroy(this);
			}
		}
	}
	
	protected void setFrame(SpriteAnimationFrame frame)
	{
		if(frame.spriteCollectionName != null)
			TK2DUtility.sharedInstance.changeSprite(sprite, frame.spriteCollectionName, frame.spriteName);
		else if(frame.spriteName != null)
			TK2DUtility.sharedInstance.changeSprite(sprite, frame.spriteName);
	}
}
