/*
 * Skill animation that plays a named Unity animation on an instantiated prefab parented to this
 * component. The speed is set to 1/0.1, so it runs at authored speed in real time while
 * Time.timeScale is slowed.
 */
using System;
using UnityEngine;

public class UnitySkillAnimation : SkillAnimation
{
	public class UnitySkillAnimationProperty : SkillAnimation.SkillAnimationProperty {
		public string prefabName;
		public string animationName;
	}
	
	private GameObject animationObject;
	private AnimationState animationState;

	private float _duration;

	private UnitySkillAnimationProperty property {
		get { return (UnitySkillAnimationProperty)_property; }
	}
	
	public override Type getPropertyType ()
	{
		return typeof(UnitySkillAnimationProperty);
	}
	
	public override void onInit ()
	{
		base.onInit ();
		animationObject = (GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load(property.prefabName));
		animationObject.SetActiveRecursively(false);
		animationObject.transform.parent = transform;
		animationObject.transform.localPosition = Vector3.zero;
		animationState = animationObject.animation[property.animationName];
		// The state's length is reported as the duration; SkillAnimation multiplies it by 0.1, so
		// a 2-second clip gives a 0.2 scaled-second wait, which is 2 real seconds.
		_duration = animationState.length;
	}
	
	public override void onEvaluate ()
	{
		// Set on each evaluate, so the speed is correct even if something else changed it between
		// plays.
		animationState.speed = 1 / Skill.skillEvaluationAnimationTimeScale;
		animationObject.SetActiveRecursively(true);
		animationObject.animation.Play(property.animationName);
	}
	
	protected override void didAnimationFinished ()
	{
		animationObject.SetActiveRecursively(false);
	}
	
	public override float duration ()
	{
		return _duration;
	}
}
