/*
 * Runtime instance of an equipped skill: it resolves its definition by prefix, tracks cooldown and
 * drives the evaluation sequence. evaluate starts the cooldown, dims the stage, sets
 * Time.timeScale to 0.1 and starts the SkillAnimation. That animation later calls
 * onEvaluateAnimationStart to apply the definition's effect. It then calls
 * didSkillAnimationFinished to restore time and notify listeners.
 */
using UnityEngine;

public class Skill
{
	/// <summary>
	/// Time.timeScale while a skill plays; animation code multiplies waits by it so they last the
	/// intended real time.
	/// </summary>
	public const float skillEvaluationAnimationTimeScale = 0.1f;

	public delegate void DidSkillFinished (Skill sender);
	/// <summary>
	/// Static, so one subscriber list serves every skill and is invoked whenever any skill's
	/// animation finishes.
	/// </summary>
	public static DidSkillFinished didSkillFinished;

	public string prefix;

	/// <summary>
	/// def and property are filled only by the skillDefProperty getter, so evaluate and getCoolDown
	/// rely on that getter having been read first.
	/// </summary>
	protected SkillDef def;
	protected SkillDef.SkillDefProperty property;
	protected SkillAnimation skillAnimation;

	protected Player player;
	protected Stage stage;

	protected float remainCoolDown;

	public SkillDef.SkillDefProperty skillDefProperty {
		get {
			if (def == null) {
				def = SkillConstant.sharedInstance.getSkillDefByPrefix(prefix);
				property = def.skillDefProperty;
			}
			return property;
		}
	}

	public string getSpriteCollectionName() {
		return "Skill" + skillDefProperty.prefix+ "SpriteCollection";
	}

	public tk2dSprite getIconSprite() {
		return TK2DUtility.sharedInstance.createSprite(getSpriteCollectionName(), skillDefProperty.iconSpriteName);
	}

	public void setIconSprite(tk2dSprite sprite) {
		TK2DUtility.sharedInstance.changeSprite(sprite, getSpriteCollectionName(), skillDefProperty.iconSpriteName);
	}

	public Player getPlayer() {
		return player;
	}

	public void init(Player player) {
		this.player = player;
	}

	public Stage getStage() {
		return stage;
	}

	public void onStageStart(Stage stage) {
		this.stage = stage;
		// Takes the first component loaded for "Skill_" plus the prefix as this skill's animation,
		// with this skill as owner.
		skillAnimation = (SkillAnimation)new PropertyComponentLoader("Skill_" + prefix).load(this)[0];
	}

	public float getRemainingCoolDown() {
		return remainCoolDown;
	}

	public float getCoolDown() {
		return property.coolDown;
	}

	public bool evaluate() {
		// Returns false without side effects while cooldown remains or the definition refuses.
		if (remainCoolDown > 0) {
			return false;
		}
		if (!def.canBeEvaluated()) {
			return false;
		}

		remainCoolDown = property.coolDown;
		stage.setDimBackground(true);
		Time.timeScale = skillEvaluationAnimationTimeScale;
		skillAnimation.evaluate();

		return true;
	}

	public void onEvaluateAnimationStart(SkillAnimation sender) {
		def.onEvaluate(stage, this);
	}

	public void didSkillAnimationFinished(SkillAnimation sender) {
		stage.setDimBackground(false);
		Time.timeScale = 1f;

		if (didSkillFinished != null) {
			didSkillFinished(this);
		}
	}

	public void reduceCoolDown(float reduceAmount) {
		// Clamps at zero; for example 0.5 remaining minus 2 gives 0.
		remainCoolDown -= reduceAmount;
		if (remainCoolDown < 0) {
			remainCoolDown = 0;
		}
	}

	public void resetCoolDown() {
		remainCoolDown = 0;
	}
}
