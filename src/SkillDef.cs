/*
 * Base skill definition with the data shared by skills and default hooks that subclasses override
 * to gate and apply an effect.
 */
using System;

public class SkillDef : PropertyComponent
{

	public class SkillDefProperty {
		public string prefix;
		public string name;
		public string description;
		public float coolDown;
		public CareerIndex careerFlag;
		public string iconSpriteName;
	}

	public SkillDefProperty skillDefProperty {
		get { return (SkillDefProperty)_property; }
	}

	public override Type getPropertyType ()
	{
		return typeof(SkillDefProperty);
	}

	public bool careerEnabled(CareerIndex career) {
		// Matches when career shares any bit with careerFlag; for example flags 3 & career 2 gives
		// 2.
		return (skillDefProperty.careerFlag & career) > 0;
	}

	public virtual bool canBeEvaluated () {
		return true;
	}

	public virtual void onEvaluate(Stage stage, Skill skill) {}
}
