/*
 * Base for a skill's visual sequence, loaded as a property component owned by a Skill. onInit
 * prepares a hidden pre-animation that shows the player's character sprite. evaluate runs a
 * coroutine that plays it, then calls the subclass's onEvaluate, an optional camera shake and a
 * sound. After evaluationDelay it triggers the skill's effect, and after duration() it calls
 * didAnimationFinished and notifies the skill. Waits are multiplied by the skill time scale
 * because Time.timeScale is lowered to that value during evaluation.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public abstract class SkillAnimation : PropertyComponent
{
	public class SkillAnimationProperty {
		/// <summary>
		/// Zero disables the camera shake.
		/// </summary>
		public float shakeCameraManitude;
		public float shakeCameraDelay;
		public float shakeCameraDuration;
		public float evaluationDelay;
		/// <summary>
		/// Null plays no extra sound.
		/// </summary>
		public string sfxName;
	}

	private GameObject preSkillAnimation;
	
	protected Skill skill {
		get { return (Skill)owner; }
	}

	private SkillAnimationProperty property {
		get { return (SkillAnimationProperty)_property; }
	}

	public override Type getPropertyType ()
	{
		return typeof(SkillAnimationProperty);
	}

	public override void onInit ()
	{
		transform.position = new Vector3(0,0,-1.2f);
		preSkillAnimation = (GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load("SkillEvaluatePreAnimation"));
		preSkillAnimation.transform.parent = transform;
		preSkillAnimation.transform.localPosition = Vector3.zero;
		tk2dSprite sprite = preSkillAnimation.transform.Find("Sprite0").GetComponent<tk2dSprite>();
		CharacterSetting.CharacterSettingProperty setting = skill.getPlayer().getCharacterSetting();
		TK2DUtility.sharedInstance.changeSprite(sprite, setting.prefix + "SpriteCollection", setting.spriteName);
		preSkillAnimation.SetActiveRecursively(false);
	}

	public abstract void onEvaluate ();
	
	public virtual void evaluate() {
		StartCoroutine(waitForAnimationFinished());
	}

	IEnumerator waitForAnimationFinished() {
		float timeScale = Skill.skillEvaluationAnimationTimeScale;
		Utility.playOneShot("SpecialSkill_Char");
		preSkillAnimation.SetActiveRecursively(true);
		preSkillAnimation.animation.Play();
		// Speed 1/0.1 = 10 under timeScale 0.1 plays the clip at its authored real-time speed, and
		// waiting length × 0.1 scaled seconds covers exactly one play.
		preSkillAnimation.animation["SkillAnimation"].speed = 1/timeScale;
		yield return new WaitForSeconds(preSkillAnimation.animation["SkillAnimation"].length * timeScale);
		preSkillAnimation.SetActiveRecursively(false);

		onEvaluate ();
		if (property.shakeCameraManitude != 0) {
			StartCoroutine (shakeCamera());
		}
		if (property.sfxName != null) {
			Utility.playOneShot(property.sfxName);
		}

		// The effect runs on its own coroutine, so evaluationDelay overlaps the visual duration
		// instead of adding to it.
		StartCoroutine(delayEvalSkill());

		// duration() is counted from onEvaluate, for example 2 seconds gives a 0.2 scaled-second
		// wait; after it the subclass hides its visuals and then the skill restores time.
		yield return new WaitForSeconds(duration() * timeScale);
		didAnimationFinished ();
		skill.didSkillAnimationFinished (this);
	}

	protected IEnumerator delayEvalSkill() {
		float timeScale = Skill.skillEvaluationAnimationTimeScale;
		yield return new WaitForSeconds(property.evaluationDelay * timeScale);
		skill.onEvaluateAnimationStart (this);
	}

	private IEnumerator shakeCamera() {
		float timeScale = Skill.skillEvaluationAnimationTimeScale;
		yield return new WaitForSeconds(property.shakeCameraDelay * timeScale);
		skill.getStage().shakeCamera(true, new Vector3(property.shakeCameraManitude, property.shakeCameraManitude, 0), property.shakeCameraDuration);
	}

	protected abstract void didAnimationFinished ();
	
	public abstract float duration ();
}
