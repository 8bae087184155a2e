/*
 * Button whose tk2d sprite has normal, disabled and pressed looks; each mode indexes both
 * spriteNames and colors. Enabling resets it to normal and subscribes to the shared recognizer's
 * press events. A press on this button's hit-test object sets isPressing, which Update shows as
 * the pressed look for that frame, returning to normal on any frame without a press.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteHTOButton : HTOButton {
	public const int DisplayMode_Normal = 0;
	public const int DisplayMode_Disabled = 1;
	public const int DisplayMode_Pressed = 2;
	
	private int displayMode;
	public tk2dSprite sprite;
	public string[] spriteNames;
	public List<Color> colors = new List<Color>() 
		{ 
			Color.white, 
			Color.white, 
			Color.gray 
		};
		
	protected bool isPressing;
	
	protected override void Start()
	{
		base.Start();
		
		if(sprite == null) {
			sprite = gameObject.GetComponent<tk2dSprite>();
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
	
		setDisplayMode(DisplayMode_Normal);
		
		DefaultUIGestureRecognizer.sharedInstance.onTouchPressing += onTouchPressing;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
	
		setDisplayMode(DisplayMode_Disabled);

		DefaultUIGestureRecognizer.sharedInstance.onTouchPressing -= onTouchPressing;
	}
	
	protected void Update()
	{
		if((displayMode == DisplayMode_Normal || displayMode == DisplayMode_Pressed) && isPressing) {
			setDisplayMode(DisplayMode_Pressed);
			isPressing = false;
		}
		else {
			setDisplayMode(DisplayMode_Normal);
		}
	}
	
	protected void onTouchPressing(HitTestObject hto, TouchEvent touch, Vector2 fromPos)
	{
		if(hto == this.hto) {
			isPressing = true;
		}
	}
	
	
	
	public void setDisplayMode(int mode)
	{
		// Returns early when the mode is unchanged, so Update's calls every frame only change the
		// sprite when the mode changes.
		if(displayMode == mode) {
			return;
		}
		
		displayMode = mode;
		
		if(spriteNames.Length > displayMode) {
			TK2DUtility.sharedInstance.changeSprite(sprite, spriteNames[displayMode]);
		}
		if(sprite != null) {
			sprite.color = colors[mode];
		}
	}
}
