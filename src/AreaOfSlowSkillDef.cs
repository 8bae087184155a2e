/*
 * Skill definition whose effect sends the stage a slow event with an HTOAll target, carrying a new
 * slow attribute with factor 0.1 and duration 3 on each evaluation.
 */
using System;

public class AreaOfSlowSkillDef : SkillDef
{
	private AreaOfAttackSkillDefProperty property {
		get { return (AreaOfAttackSkillDefProperty)_property; }
	}

	public class AreaOfAttackSkillDefProperty : SkillDef.SkillDefProperty
	{
	}

	public override Type getPropertyType ()
	{
		return typeof(AreaOfSlowSkillDef.AreaOfAttackSkillDefProperty);
	}

	public override void onEvaluate (Stage stage, Skill skill)
	{
		base.onEvaluate (stage, skill);

		SlowAttribute slowAttribute = new SlowAttribute{ factor = 0.1f, duration = 3};
		stage.receiveEvent(new SlowEvent(this, new HTOAll(), slowAttribute));
	}
}
