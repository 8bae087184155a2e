/*
 * Base for stage parts built from property data: the stage getter casts the owner given to init,
 * so that owner must be a Stage.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class StageComponent : PropertyComponent{
	protected StageComponent(){}

	public Stage stage{
		get{ return (Stage)owner;}
	}

	protected void init(object owner, object prop, List<PropertyComponent> components){
		base.init(owner, prop, components);
	}
	
	public virtual void init(Stage stage, object prop, List<PropertyComponent> components){
		base.init(stage, prop, components);
	}
}
