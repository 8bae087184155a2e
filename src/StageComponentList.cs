/*
 * Property-backed list that describes one stage: background music, background sprites, story,
 * enemy generator and info panel name. Stage.setComponentList reads each getter once, and the
 * story and generator are resolved through PropertyComponentPointer lookups among the sibling
 * components.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageComponentList : StageComponent {

	public StageComponentList(){}
	
	private StageComponentListProperty property { get{ return (StageComponentListProperty)_property; } }
	
	public override System.Type getPropertyType() {return typeof(StageComponentListProperty);}
	
	public string getBgmName(){
		return property.bgmName;
	}
	public string getBackgroundSpriteCollectionName(){
		return property.backgroundSpriteCollectionName;
	}
	public List<string> getBackgroundSpriteNames(){
		return property.backgroundSpriteNames;
	}
	public StageStory getStageStory(){
		// A missing story pointer yields null, which Stage treats as having no scripts;
		// getEnemyGenerator has no such check.
		if(property.stageStory==null)return null;
		return (StageStory)getComponentBy(property.stageStory);
	}
	public EnemyGenerator getEnemyGenerator(){
		return (EnemyGenerator)getComponentBy(property.enemyGenerator);
	}
	public string getEnemyInfoPanelName(){
		return property.enemyInfoPanelName;
	}

	public class StageComponentListProperty{
		public string backgroundSpriteCollectionName;
		/// <summary>
		/// Used as the music name when the data gives no other value.
		/// </summary>
		public string bgmName = "gameplay";
		public List<string> backgroundSpriteNames;//paths to image resource
		public PropertyComponentPointer stageStory;
		public PropertyComponentPointer enemyGenerator;
		public string enemyInfoPanelName;
	}
}
