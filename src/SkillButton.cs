/*
 * Drives a skill slot's icon, background and cooldown overlay: updateSprite sets the sprites and
 * whether a skill is present, updateCD scales the overlay, and setUIEnable gates the button.
 */
using UnityEngine;

public class SkillButton : MonoBehaviour
{
	public tk2dSprite icon;
	public tk2dSprite bg;
	public tk2dSprite cd;
	public HTOButton btn;
	
	protected float cdHeight;
	protected bool hasSkill;
	
	protected void Awake()
	{
		cdHeight = cd.scale.y;
	}
	
	protected void Start()
	{
		btn = gameObject.GetComponent<HTOButton>();
	}
	
	public void updateSprite(string iconSpriteCollectionName, string iconSpriteName, string bgSpriteName)
	{
		if(iconSpriteName == null)
		{
			hasSkill = false;
			btn.enabled = false;
			icon.gameObject.active = false;
			cd.gameObject.active = false;
		}
		else
		{
			hasSkill = true;
			btn.enabled = true;
			icon.gameObject.active = true;
			cd.gameObject.active = true;
			TK2DUtility.sharedInstance.changeSprite(icon, iconSpriteCollectionName, iconSpriteName);
		}
		
		TK2DUtility.sharedInstance.changeSprite(bg, iconSpriteCollectionName, bgSpriteName);
	}
	
	/// <summary>
	/// Scales the overlay height against the height read in Awake, e.g. radio 0.5 shows half of it.
	/// </summary>
	public void updateCD(float radio)
	{
		cd.scale = new Vector3(cd.scale.x, cdHeight * radio, 1f);
	}
	
	public void setUIEnable(bool isEnable)
	{
		// A slot without a skill stays disabled whatever isEnable is.
		btn.enabled = isEnable && hasSkill;
	}
}
