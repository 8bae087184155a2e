/*
 * Skill definition whose effect, run when the skill's animation reaches its evaluation point,
 * sends the stage one attack event with an HTOAll target and twice the player's damage attribute.
 */
using System;

public class AreaOfAttackSkillDef : SkillDef
{
	/// <summary>
	/// The event from the latest evaluation; each evaluation replaces it.
	/// </summary>
	protected AttackEvent lastEvent;

	private AreaOfAttackSkillDefProperty property {
		get { return (AreaOfAttackSkillDefProperty)_property; }
	}

	public class AreaOfAttackSkillDefProperty : SkillDef.SkillDefProperty
	{
	}

	public override Type getPropertyType ()
	{
		return typeof(AreaOfAttackSkillDef.AreaOfAttackSkillDefProperty);
	}

	public override void onEvaluate (Stage stage, Skill skill)
	{
		base.onEvaluate (stage, skill);

		lastEvent = new AttackEvent(this, new HTOAll(), skill.getPlayer().getAttribute(AttributeIndex.Damage) * 2);
		stage.receiveEvent(lastEvent);
	}
}
