/*
 * Drives an enemy's visuals from a prefab. onInit instantiates the resource under this transform,
 * attaches sprites at named child paths and sets clip wrap modes; it must run first. receiveEvent
 * maps event names to clip names and plays the clip, a randomly pitched sound and per-sprite color
 * animations. Each Update counts down the clip length and then switches back to the "normal"
 * event.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StandardEnemyAnimation : EnemyAnimation {
	public class SpritePointDefinition {
		public string	spriteName;
		public string	path;
		public Vector3	offset	= Vector3.zero;
		public Vector3 	scale 	= Vector3.one;
	}
	
	public class EventAnimation {
		public string				eventName;
		public List<SpriteAnimation> spriteAnimations;
		public string				sfxName;
	}
	
	public class SpriteAnimation {
		public int						spriteIndex;
		public SpriteAnimationDef 		def;
	}
	
	public class StandardEnemyAnimationProperty {
		public string 			name;
		public string			resourceName;
		public List<SpritePointDefinition> 	spritePointDefinitions;
		public List<EventAnimation> eventAnimations;
		public List<string>	weakPointPaths;
	}
	
	protected GameObject				animationGO;
	protected tk2dSprite[]				sprites;
	protected List<Transform>			weakPointTrans;
	private float						backToNormalTime;
	
	private StandardEnemyAnimationProperty property {
		get {
			return (StandardEnemyAnimationProperty) _property;
		}
	}
	
	public override Type getPropertyType() {
		return typeof(StandardEnemyAnimationProperty);
	}
	
	public override string getName() {
		return property.name;
	}
	
	public override string getSpriteCollectionName() {
		// Underscores are dropped from the loader's file name: "red_mole" gives
		// "redmoleSpriteCollection".
		return loader.fileName.Replace("_", string.Empty) + "SpriteCollection";
	}
	
	public override void onInit() {		
		animationGO = (GameObject) Instantiate(LocalResources.sharedInstance.load(property.resourceName));
		animationGO.transform.parent = transform;
		animationGO.transform.localPosition = Vector3.zero;
		
		string spriteCollectionName = getSpriteCollectionName();
		
		// Array positions follow spritePointDefinitions, and SpriteAnimation.spriteIndex indexes
		// into them.
		this.sprites = new tk2dSprite[property.spritePointDefinitions.Count];
		for (int i=0; i<property.spritePointDefinitions.Count; i++) {
			SpritePointDefinition spd = property.spritePointDefinitions[i];
			
			sprites[i] = TK2DUtility.sharedInstance.createSprite(spriteCollectionName, spd.spriteName);
			sprites[i].transform.parent = findTransform(spd.path);
			sprites[i].transform.localPosition = spd.offset;
			sprites[i].transform.localScale = spd.scale;
		}

		AnimationState ast = animationGO.animation[getAnimationName("showUp")];
		if (ast != null) {
			ast.wrapMode = WrapMode.Once;
		}
		
		ast = animationGO.animation[getAnimationName("normal")];
		if (ast != null) {
			ast.wrapMode = WrapMode.Loop;
		}
		
		ast = animationGO.animation[getAnimationName("attack")];
		if (ast != null) {
			ast.wrapMode = WrapMode.Once;
		}
		
		ast = animationGO.animation[getAnimationName("die")];
		if (ast != null) {
			ast.wrapMode = WrapMode.Once;
		}
		
		// The hit clip sits on layer 1, so playing it does not stop clips on the default layer 0.
		ast = animationGO.animation[getAnimationName("beingHit")];
		if (ast != null) {
			ast.wrapMode = WrapMode.Once;
			ast.layer = 1;
		}

		foreach (EventAnimation ea in property.eventAnimations) {
			// Sounds are loaded up front so each event can play them later.
			if (ea.sfxName != null) {
				Utility.loadSFX(ea.sfxName);
			}
		}
	}
	
	protected override void Update() {
		base.Update();
		checkBackToNormal();
	}
	
	public override void setAnimationSpeed(string eventName, float speed) {
		AnimationState ast = animationGO.animation[getAnimationName(eventName)];
		if (ast != null) {
			ast.speed = speed;
		}
	}
	
	protected void resetSprites() {
		for (int i=0; i<property.spritePointDefinitions.Count; i++) {
			SpritePointDefinition spd = property.spritePointDefinitions[i];
			TK2DUtility.sharedInstance.changeSprite(sprites[i], spd.spriteName);
			sprites[i].color = Color.white;
		}
	}
	
	public override List<Transform> getWeakPointTrans () {
		// Built once and cached. A missing path throws. The attack event reads this cached field,
		// so the list must already be filled through this method.
		if (weakPointTrans == null) {
			weakPointTrans = new List<Transform>();
			for (int i=0; i<property.weakPointPaths.Count; i++) {
				string path = property.weakPointPaths[i];
				Transform tran = findTransform(path);
				if (tran == null) {
					throw new Exception("Transform not found: " + path);
				}
				weakPointTrans.Add(tran);	
			}
		}
		return weakPointTrans;
	}
	
	public override Transform findTransform(string path) {
		return findTransformIn(animationGO.transform, path);
	}
	
	/// <summary>
	/// Tries the path relative to tran, then searches each child depth-first and returns the first
	/// match.
	/// </summary>
	private static Transform findTransformIn(Transform tran, string path) {
		Transform ans = tran.Find(path);
		if (ans != null) {
			return ans;
		}
		foreach (Transform child in tran) {
			ans = findTransformIn(child, path);
			if (ans != null) {
				return ans;
			}
		}
		return null;
	}
	
	public virtual string getAnimationName(string eventName) {
		switch (eventName) {
		case "showUp":
			return "comeout";
		case "normal":
			return "idle";
		case "beingHit":
			return "wounded";
		case "attack":
			return "attack";
		case "die":
			return "die";
		default:
			// Unknown events map to an empty name.
			return string.Empty;
		}
	}
	
	protected EventAnimation getEventAnimation(string eventName) {
		foreach(EventAnimation ea in property.eventAnimations) {
			if (ea.eventName == eventName) {
				return ea;
			}
		}
		return null;
	}
	
	protected void stopAllSpriteAnimations() {
		foreach (tk2dSprite spr in sprites) {
			SpriteAnimationPlayer comp = spr.GetComponent<SpriteAnimationPlayer>();
			if (comp != null) {
				Destroy(comp);
			}
		}
	}

	public override float eventAnimationLength(string eventName) {
		float ans = 0;
		string name = getAnimationName(eventName);
		// Normal loops and dismiss stops playback, so both report 0, which means no return
		// countdown.
		if (animationGO.animation[name] != null && eventName != "normal" && eventName != "dismiss") {
			ans = animationGO.animation[name].length;
		}
		return ans;
	}
	
	public override void receiveEvent(string eventName) {
		// Clearing sprites and their animations first makes each event start from the default
		// sprites in white.
		resetSprites();
		stopAllSpriteAnimations();
		
		if (eventName == "dismiss") {
			animationGO.animation.Stop();
		} else {
			string animationName = getAnimationName(eventName);
			if (animationGO.animation[animationName] != null) {
				animationGO.animation.Play(animationName);
			}
			
			// Die gets 0 and so never returns to normal; other events return after their clip
			// length.
			backToNormalTime = (eventName == "die") ? 0 : eventAnimationLength(eventName);
	
			EventAnimation ea = getEventAnimation(eventName);
	
			if (ea != null) {
				//play the sfx if applicable
				if (ea.sfxName != null) {
					// Pitch ranges from 0.5 to 1.5.
					float pitch = UnityEngine.Random.value + 0.5f;
					Utility.playOneShotWithPitch(ea.sfxName, pitch);
				}
	
				//setup the sprite animations
				foreach (SpriteAnimation sa in ea.spriteAnimations) {
					tk2dSprite spr = this.sprites[sa.spriteIndex];
					SpriteAnimationPlayer sap = spr.gameObject.AddComponent<SpriteAnimationPlayer>();
					sap.def = sa.def;
				}
			}
			
			if (eventName == "attack") {
				tk2dSprite spr = TK2DUtility.sharedInstance.createSprite("StageSpriteCollection", "gp_item_efx_m");
				// The effect sprite is placed at the first weak point's x and y, with a fixed z.
				Vector3 pos = weakPointTrans[0].position;
				pos.z = -0.7f;
				spr.transform.position = pos;
				DestorySelf ds = spr.gameObject.AddComponent<DestorySelf>();
				ds.delay = 1;
			}
		}
	}
	
	protected void checkBackToNormal() {
		// Normal has length 0, so switching to it ends the countdown.
		if (backToNormalTime > 0) {
			backToNormalTime -= Time.deltaTime;
			if (backToNormalTime <= 0) {
				backToNormalTime = 0;
				receiveEvent("normal");
			}
		}
	}
	
	public override void setSpeed(float speed) {
		// Only the idle clip's speed is changed, and the clip name is fixed here rather than taken
		// from getAnimationName; an animation without an idle clip has nothing to change.
		AnimationState ast = animationGO.animation["idle"];
		if (ast != null) {
			ast.speed = speed;
		}
	}
}
