/*
 * Skill animation that plays the "evaluate" clip of a tk2d animated sprite prefab. It raises the
 * clip's frame rate by the skill time scale for the play and restores it afterwards.
 */
using System;
using UnityEngine;

public class SpriteSkillAnimation : SkillAnimation
{
	public class SpriteSkillAnimationProperty : SkillAnimation.SkillAnimationProperty {
		public string prefabName;
	}

	protected tk2dAnimatedSprite skillAnimation;
	protected tk2dSpriteAnimationClip clip;

	private float _duration;

	private SpriteSkillAnimationProperty property {
		get { return (SpriteSkillAnimationProperty)_property; }
	}

	public override Type getPropertyType ()
	{
		return typeof(SpriteSkillAnimationProperty);
	}

	public override void onInit ()
	{
		base.onInit ();
		skillAnimation = ((GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load(property.prefabName))).GetComponent<tk2dAnimatedSprite>();
		skillAnimation.gameObject.SetActiveRecursively(false);
		clip = skillAnimation.anim.clips[skillAnimation.anim.GetClipIdByName("evaluate")];
		// Real-time length of one play; for example 24 frames at 12 fps gives 2 seconds.
		_duration = clip.frames.Length / clip.fps;
	}

	public override void onEvaluate ()
	{
		// Dividing by 0.1 multiplies fps by 10; didAnimationFinished multiplies it back, so every
		// evaluate must be followed by that call or the clip stays fast.
		clip.fps /= Skill.skillEvaluationAnimationTimeScale;
		skillAnimation.gameObject.SetActiveRecursively(true);
		skillAnimation.Play("evaluate");
	}
	
	protected override void didAnimationFinished ()
	{
		skillAnimation.gameObject.SetActiveRecursively(false);
		clip.fps *= Skill.skillEvaluationAnimationTimeScale;
	}
	
	public override float duration ()
	{
		return _duration;
	}
}
