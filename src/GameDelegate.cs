/*
 * Game-wide controller created on first access: reading sharedInstance adds the component and runs
 * Awake, which registers the single instance, starts the tracked session, loads the GameFrame
 * prefab as a child and subscribes to scene-load, stage, damage, level and purchase events. The
 * handlers react by ending or restarting the session, crediting rewards, reporting level
 * milestones, blocking touches during scene transitions and assembling each started stage. Each
 * loaded level gets its cameras fitted to the screen's aspect ratio.
 */
using UnityEngine;

public class GameDelegate : MonoBehaviour {
	
	public delegate void OnTapPointReceived();
	
	public static GameDelegate _sharedInstance;
	public static OnTapPointReceived onTapPointReceived;
	public static float expectedScreenRatio = 1.5f;
	/// <summary>
	/// Calling Awake here sets _sharedInstance before it is returned.
	/// </summary>
	public static GameDelegate sharedInstance {
		get {
			if (_sharedInstance == null) {
				GameDelegate gameDelegate = StaticScript.addStaticScript<GameDelegate>();
				gameDelegate.Awake();
			}
			return _sharedInstance;
		}
	}
	
	protected bool	onLevelWasLoadedCalled = false;
	
	protected void	OnApplicationPause(bool isPause) {
		if(isPause) {
			FlurryController.onEndSession();
		} else {
			FlurryController.onStartSession();
		}
	}
		
	public void	OnApplicationQuit() {
		FlurryController.onEndSession();
	}
	
	protected void	Awake() {
		// Any later Awake, on this object or another GameDelegate, returns at once, so handlers
		// are subscribed once.
		if (_sharedInstance != null) {
			return;
		}
		_sharedInstance = this;
		
		FlurryController.onStartSession();
		FlurryController.setContinueSessionMillis(30000);
		TapjoyController.init(CurrentPlatformSetting.tapjoyID, CurrentPlatformSetting.tapjoySKey);
		
		GameObject go = (GameObject) Instantiate(LocalResources.sharedInstance.load("GameFrame"));
		go.transform.parent = transform;
		
		LoadScene2.onLoadSceneAnimationBegin 	+= onLoadSceneAnimationBegin;
		LoadScene2.onLoadSceneAnimationEnd 		+= onLoadSceneAnimationEnd;
		LoadScene2.onLoadSceneCloseAnimationBegin += onLoadSceneCloseAnimationBegin;
		Stage.onStageStart						+= onStageStart;
		
		BeingAttackedEvent.onBeingDamaged		+= onBeingDamaged;
		
		Player.onPlayerLevelChange 				+= onPlayerLevelChange;
		
		StoreKitController.init();
		PurchaseManager.OnTapjoySuccessGetPoint += onTapjoySuccessGetPoint;
	}
	
	
	public void onTapjoySuccessGetPoint(int amount) {
		GlobalStatus.sharedInstance.cash += amount;
		GlobalStatus.Save();
		
		Toast.Show("You receive " + amount + " gold pieces from Tapjoy!");
		
		if (onTapPointReceived != null) {
			onTapPointReceived();
		}
	}
	
	protected void onPlayerLevelChange(Player player) {
		// Levels 2, 5 and 8 map to action slots 0, 1 and 2. Every level change reports each slot
		// already reached, so level 6 reports slots 0 and 1; slots past the end of the platform
		// array are skipped.
		int[] levels = new int[]{2, 5, 8};
		int[] actionIDs = new int[]{0, 1, 2};
		for (int i = 0; i < levels.Length; i++) {
			if (player.level >= levels[i]) {
				string[] actionIDArray = CurrentPlatformSetting.tapjoyPlayPerActionIDs;
				if (actionIDArray != null && actionIDArray.Length > i) {
					TapjoyController.actionComplete(CurrentPlatformSetting.tapjoyPlayPerActionIDs[actionIDs[i]]);
				}
			}
		}
	}
	
	protected void	Start() {
		// If no level-load callback ran before Start, Start runs the camera setup itself.
		if (!onLevelWasLoadedCalled) {
			OnLevelWasLoaded();
		}
		onLevelWasLoadedCalled = false;
	}
	
	public void OnLevelWasLoaded() {
		onLevelWasLoadedCalled = true;
		
		// Height over width divided by 1.5: 960x640 gives 1 and changes nothing; 1136x640 gives
		// about 1.18, making every camera orthographic with that size; 1024x768 gives about 0.89,
		// so cameras narrower than full width shrink to 0.89 of their width and x becomes x*0.89
		// plus about 0.056.
		float ratioDiff = (float) Screen.height / (float) Screen.width / expectedScreenRatio;
		if (ratioDiff > 1) {
			foreach(Camera cam in Camera.allCameras){
				cam.orthographic = true;
				cam.orthographicSize = ratioDiff;
			}
		} else if (ratioDiff < 1){
			foreach(Camera cam in Camera.allCameras){
				Rect rect = cam.rect;
				if (rect.width < 1) {
					rect.width = rect.width * ratioDiff;
					rect.x = rect.x * ratioDiff + (1 - ratioDiff) / 2;
					cam.rect = rect;
				}
			}
		}
	}
	
	private void onLoadSceneAnimationBegin(LoadScene2 sender) {
		Utility.playOneShot(loadSceneAudioClip);
		// Touch dispatch stays off until the load animation ends.
		TouchEventDispacher.sharedInstance.isDispaching = false;
	}
	
	private void onLoadSceneAnimationEnd(LoadScene2 sender) {
		TouchEventDispacher.sharedInstance.isDispaching = true;
	}
	
	private AudioClip _loadSceneAudioClip = null;
	private AudioClip	loadSceneAudioClip {
		get {
			if (_loadSceneAudioClip == null) {
				_loadSceneAudioClip = (AudioClip) LocalResources.sharedInstance.load("gear");
			}
			return _loadSceneAudioClip;
		}
	}
	
	private void onLoadSceneCloseAnimationBegin(LoadScene2 sender) {
		Utility.playOneShot(loadSceneAudioClip);
	}
	
	public static Stage currentStage = null;
	
	/// <summary>
	/// Order matters: the player is reset and attached, the attacker is taken from the first
	/// component loaded from the career's weapon file, equipment scripts are bound, the level list
	/// is set, and only then are skills told the stage started.
	/// </summary>
	private void onStageStart(Stage sender) {
		currentStage = sender;
		
		Player player = SharedData.currentPlayer;
		player.resetStageStatus();
		sender.player = player;
		
		string attackerFileName = SharedData.getCharacterSetting(player.career).weaponFileName;
		sender.setAttacker((Attacker) new PropertyComponentLoader(attackerFileName).load(sender)[0]);
		
		foreach(GameUnit gu in player.equipedGameUnits) {
			if (gu != null && gu.definition.additionalScript != null) {
				gu.definition.additionalScript.findComponentBy(sender);
			}
		}
		
		string levelFileName = SharedData.getLevelFileName();
		StageComponentList list = (StageComponentList)(new PropertyComponentLoader(levelFileName).load(sender)[0]);
		sender.setComponentList(list);
		
		foreach(Skill skill in sender.player.skills) {
			if (skill != null) {
				skill.onStageStart(sender);
			}
		}
	}
	
	protected void onBeingDamaged(BeingAttackedEvent sender, float netDamage) {
		
	}

	protected void onLevelPassed() {
		
	}
	
}
