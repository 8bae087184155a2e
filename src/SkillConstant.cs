/*
 * Lazily created single registry of the SkillDef components loaded from "SkillConstant", keyed by
 * each definition's prefix; Skill looks up its definition here.
 */
using System.Collections.Generic;

public class SkillConstant
{
	private static SkillConstant _sharedInstance;

	public Dictionary<string, SkillDef> skillDefs = new Dictionary<string, SkillDef>();

	public SkillConstant ()
	{
		List<PropertyComponent> defs = new PropertyComponentLoader("SkillConstant").load(null);
		foreach (PropertyComponent component in defs) {
			SkillDef def = (SkillDef)component;
			// Dictionary.Add throws on a duplicate key, so every prefix must be unique.
			skillDefs.Add(((SkillDef.SkillDefProperty)def.getProperty()).prefix, def);
		}
	}

	public static SkillConstant sharedInstance {
		get {
			if (_sharedInstance == null) {
				_sharedInstance = new SkillConstant();
			}
			return _sharedInstance;
		}
	}

	public SkillDef getSkillDefByPrefix(string prefix) {
		// The indexer throws KeyNotFoundException for an unknown prefix.
		return skillDefs[prefix];
	}

	public List<SkillDef> getSkillsForCareer(CareerIndex career) {
		List<SkillDef> result = new List<SkillDef>();
		foreach (SkillDef def in skillDefs.Values) {
			if (def.careerEnabled(career)) {
				result.Add(def);
			}
		}
		return result;
	}
}
