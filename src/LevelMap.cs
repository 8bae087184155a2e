/*
 * Drives a zone's level-selection map: it finds the level buttons in the scene, marks each one
 * unlocked or locked from the current player's progress, and lets the player scroll the map by
 * dragging or by holding arrow buttons. Tapping an unlocked level opens a dialog, and its confirm
 * button stores the chosen index in SharedData and pushes the level scene. While a dialog or the
 * GP panel is open, setInputEnable(false) stops map dragging and shows separatingButton, and the
 * matching callback turns input back on. The static sharedInstance lets other map objects, such as
 * shops, switch input the same way.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelMap : MonoBehaviour {
	public static LevelMap sharedInstance;
	public static float mapButtonSpeed = .1f;
	/// <summary>
	/// Indexed by a level's grade value to pick a level button's sprite; setLevelButtonEnable never
	/// indexes it with NO_GRADE.
	/// </summary>
	public static string[] gradeSpriteNames = {
		"area_map_asset_33_s",
		"area_map_asset_33_a",
		"area_map_asset_33_b",
		"area_map_asset_33_c"
	};
	/// <summary>
	/// Scales a drag's world-space delta before it moves the grid, so a drag of 2 world units moves
	/// the grid 1 unit.
	/// </summary>
	public const float touchGridMoveRatio = .5f;
	/// <summary>
	/// The background is placed at this fraction of the grid position, so it moves half as far as
	/// the grid.
	/// </summary>
	public const float gridBackgroundMoveRatio = .5f;
	
	public Transform grid;
	public Transform background;
	public Vector2 startGridPos;
	/// <summary>
	/// Inclusive bounds that updateGridPos clamps every grid position to, whether the move comes
	/// from dragging, arrow buttons or focusOnLevel.
	/// </summary>
	public Vector2 minGridPos;
	public Vector2 maxGridPos;
	
	public tk2dSprite charWalkIcon;
	
	public GameObject tip;
	
	/// <summary>
	/// Scene objects named "level btn 0", "level btn 1" and so on, in order, so a list index equals
	/// a level index.
	/// </summary>
	List<GameObject> levelButtons;
	
	public List<HTOButton> buttons;
	public GameObject separatingButton;
	
	public string bgmName;

	protected bool isUIEnabled = true;
	public Dialog dialog;
	DraggingGestureRecognizer dragMapGR;

	protected Player player;
	protected ZoneStatus zoneStatus;
	/// <summary>
	/// Level whose dialog is open, read back when the dialog's confirm button is tapped.
	/// </summary>
	protected int selectingLevelIndex;
	
	/// <summary>
	/// Runs parallel to the level settings list; updateLevelButtons fills it and
	/// onLevelButtonPressed checks it before opening a dialog.
	/// </summary>
	List<bool> isLevelEnabled;
	
	public string gradeSSpriteName;
	public string levelButtonEnableSpriteName;
	public string levelButtonDisableSpriteName;
	
	public tk2dTextMesh gp;
	
	protected void Awake() {
		// Assigned in Awake so other objects can already reach it from their Start.
		sharedInstance = this;
		player = SharedData.currentPlayer;
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITapped;
		DefaultUIGestureRecognizer.sharedInstance.onTouchPressing += onTouchPressing;
		
		// Registered under "Drag Map"; setInputEnable switches only this recognizer, not the tap
		// and press handlers.
		dragMapGR = new DraggingGestureRecognizer(40);
		dragMapGR.onTouchDragged += onMapDragged;
		TouchEventDispacher.sharedInstance.addGestureRecognizer("Drag Map", dragMapGR);
		GameDelegate.onTapPointReceived += onTapPointReceived;
		GetGPPanel.onPurchased += onGPPurchased;
		GetGPPanel.onFinish += onGPPanelFinish;
	}
	
	protected void Start () {
		updateGP();
		dialog.onDialogButtonTapped += onDialogButtonTapped;
		levelButtons = new List<GameObject>();
		GameObject btn;
		int i = 0;
		// The search stops at the first missing index, so a gap in the numbering leaves every
		// later button out of levelButtons.
		while ((btn = GameObject.Find("/Grid/level btn " + i)) != null) {
			levelButtons.Add(btn);
			i++;
		}
		zoneStatus = player.zoneStatusList[SharedData.selectedZoneIndex];
		// Needs levelButtons filled first, because it indexes the buttons by level.
		updateLevelButtons();
		// Centers the map on the zone's most recently reached level and puts the walking icon
		// there.
		focusOnLevel(player.latestLevelIndexes[SharedData.selectedZoneIndex]);
		// The tip is removed once level 1 of zone 0 has been passed.
		if (tip != null && player.getLevelStatusList(0)[1].isPassed)
			Destroy(tip);
		
		foreach (HTOButton hto in buttons)
			hto.updateHTO();
		
		// Its hit area is refreshed only while the object is active.
		if(separatingButton.active)
			separatingButton.GetComponent<HTOButton>().updateHTO();
			
		Utility.playMusic(bgmName, true);
	}

	protected void Update () {
	}
	
	protected void OnDestroy () {
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITapped;
		DefaultUIGestureRecognizer.sharedInstance.onTouchPressing -= onTouchPressing;
		GameDelegate.onTapPointReceived -= onTapPointReceived;
		GetGPPanel.onPurchased -= onGPPurchased;
		GetGPPanel.onFinish -= onGPPanelFinish;
	}
	
	void updateGridPos (Vector2 gridPos) {
		// Clamping happens before both objects move, and the background gets the clamped value: a
		// clamped (4, -2) puts the background at (2, -1).
		gridPos.x = Mathf.Clamp(gridPos.x, minGridPos.x, maxGridPos.x);
		gridPos.y = Mathf.Clamp(gridPos.y, minGridPos.y, maxGridPos.y);
		grid.position = new Vector3(gridPos.x, gridPos.y, grid.position.z);
		background.position = new Vector3(gridPos.x * gridBackgroundMoveRatio, gridPos.y * gridBackgroundMoveRatio, background.position.z);
	}
	
	void onMapDragged (GestureRecognizer sender, TouchMovementVector vector) {
		// Converting both ends to world space puts the delta in the same units as grid.position.
		Vector2 fromPos = Utility.ScreenToWorldPoint(vector.fromPos);
		Vector2 toPos = Utility.ScreenToWorldPoint(vector.toPos);
		moveMap((toPos - fromPos) * touchGridMoveRatio);
	}
	
	protected void moveMap (Vector2 movement) {
		// The move is relative to the current position, so repeated calls add up until a bound is
		// reached.
		Vector2 gridPos = new Vector2(grid.position.x, grid.position.y);
		updateGridPos(gridPos + movement);
	}
	
	void onUITapped (GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos) {
		// Level buttons are checked first; onLevelButtonPressed claims every "level btn" tap, even
		// on a locked level, so those taps never reach the switch.
		if (onLevelButtonPressed(targetHTO.name))
			return;
		switch (targetHTO.name) {
		case "back btn":
			NavigationController.sharedInstance.popScene();
			break;
		case "char btn":
			NavigationController.sharedInstance.pushScene("CharacterStatus");
			break;
		case "get gp btn":
			// Input stays off until onGPPanelFinish, subscribed in Awake, turns it back on.
			setInputEnable(false);
			GetSCGPPanel.Show();
			break;
		}
	}
	
	protected void onGPPanelFinish () {
		setInputEnable(true);
	}
	
	protected void onTouchPressing (HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos) {
		switch (targetHTO.name) {
		case "arrow up":
			// Runs on each pressing event while the arrow is held and moves by mapButtonSpeed each
			// time; every arrow moves the grid against its label, so "arrow up" shifts the grid
			// down.
			moveMap(new Vector2(0, -mapButtonSpeed));
			break;
		case "arrow down":
			moveMap(new Vector2(0, mapButtonSpeed));
			break;
		case "arrow left":
			moveMap(new Vector2(mapButtonSpeed, 0));
			break;
		case "arrow right":
			moveMap(new Vector2(-mapButtonSpeed, 0));
			break;
		}
	}
	
	bool onLevelButtonPressed (string htoName) {
		if (htoName.StartsWith("level btn")) {
			// Skips the 10 characters of "level btn " so "level btn 12" gives 12; a suffix that is
			// not a number makes int.Parse throw.
			int levelIndex = int.Parse(htoName.Substring(10));
			if (isLevelEnabled[levelIndex])
				showLevelDialog(levelIndex);
			return true;
		}
		return false;
	}
	
	public void showLevelDialog (int index) {
		selectingLevelIndex = index;
		// Input is switched off before the dialog opens, and onDialogButtonTapped switches it back
		// on.
		setInputEnable(false);

		List<LevelSetting.LevelSettingProperty> levelSettings = SharedData.getCurrentLevelSettings();
		LevelStatus levelStatus = zoneStatus.levelStatusList[index];
		string desc = levelStatus.isPassed ? "Best Time " + Utility.displayTime(levelStatus.bestGameDuration) : "NEW LEVEL";
		dialog.showDialog(levelSettings[index].name, desc);
		// The dialog needs a child named "grade"; otherwise Find returns null and reading
		// gameObject throws.
		GameObject dialogGrade = dialog.transform.Find("grade").gameObject;
		// A grade of NO_GRADE stands for no grade yet; any other value indexes the grade sprite
		// array.
		if (levelStatus.grade == LevelStatus.NO_GRADE)
			TK2DUtility.sharedInstance.changeSprite(dialogGrade.GetComponent<tk2dSprite>(), "areamap_ui_6");
		else
			TK2DUtility.sharedInstance.changeSprite(dialogGrade.GetComponent<tk2dSprite>(), LevelStatus.gradeSpriteNames[levelStatus.grade]);
	}
	
	public void setInputEnable (bool isEnable) {
		// Disabling input stops map dragging and activates separatingButton; enabling reverses
		// both.
		dragMapGR.isEnabled = isEnable;
		separatingButton.active = !isEnable;
	}
	
	void onDialogButtonTapped (Dialog sender, int index) {
		// Index 1 starts the level picked in showLevelDialog; any button, including the other one,
		// then re-enables input.
		if (index == 1) {
			SharedData.selectedLevelIndex = selectingLevelIndex;
			NavigationController.sharedInstance.pushScene(SharedData.getLevelSceneName());
		}
		setInputEnable(true);
	}
	
	void updateLevelButtons () {
		// Rebuilt from scratch on each call so its indexes line up with the settings list.
		isLevelEnabled = new List<bool>();
		List<LevelSetting.LevelSettingProperty> settings = SharedData.getCurrentLevelSettings();
		int zoneIndex = SharedData.selectedZoneIndex;
		for (int i = 0; i < settings.Count; i++) {
			int requiredLevelIndex = settings[i].requiredLevelIndex;
			List<LevelStatus> levelStatusList = player.zoneStatusList[zoneIndex].levelStatusList;
			// A negative requiredLevelIndex means the level is open from the start; otherwise it
			// opens once that level is passed, so requiredLevelIndex 2 unlocks when level 2 of
			// this zone is passed.
			if (requiredLevelIndex < 0 || levelStatusList[requiredLevelIndex].isPassed) {
				isLevelEnabled.Add(true);
				setLevelButtonEnable(i, true);
			} else {
				isLevelEnabled.Add(false);
				setLevelButtonEnable(i, false);
			}
		}
	}
	
	void setLevelButtonEnable (int index, bool enabled) {
		// Needs a button for every level setting; if levelButtons is shorter than the settings
		// list, this index throws.
		tk2dSprite sprite = levelButtons[index].GetComponent<tk2dSprite>();
		if (enabled)
		{
			int grade = player.getLevelStatusList(SharedData.selectedZoneIndex)[index].grade;
			// Same NO_GRADE rule as the dialog: unrated unlocked levels use the plain
			// enabled sprite.
			string spriteName = grade == LevelStatus.NO_GRADE ? levelButtonEnableSpriteName : gradeSpriteNames[grade];
			TK2DUtility.sharedInstance.changeSprite(sprite, spriteName);
		} else
			TK2DUtility.sharedInstance.changeSprite(sprite, levelButtonDisableSpriteName);
	}
	
	public void focusOnLevel (int levelIndex) {
		// Moving the grid to the negated local position puts this button at the grid's origin, as
		// far as the clamp bounds allow.
		Vector2 pos = levelButtons[levelIndex].transform.localPosition;
		updateGridPos(-pos);
		// Reparented so the icon moves with the button as the map scrolls, offset 0.1 along -z.
		charWalkIcon.transform.parent = levelButtons[levelIndex].transform;
		charWalkIcon.transform.localPosition = Vector3.back * .1f;
		int nextDirection = levelButtons[levelIndex].GetComponent<LevelMapLevelInfo>().nextDirection;
		string direcChar;
		// An even nextDirection picks the "a" sprite and an odd one the "b" sprite; values above 1
		// also mirror the icon horizontally, so 3 gives "b" mirrored.
		if (nextDirection % 2 == 0)
			direcChar = "a";
		else
			direcChar = "b";
		TK2DUtility.sharedInstance.changeSprite(charWalkIcon, player.getCharacterSetting().levelMapIconSpriteName + direcChar);
		if (nextDirection > 1)
			charWalkIcon.scale = new Vector3(-1, 1, 1);
	}
	
	protected void updateGP () {
		// tk2d text meshes show new text only after Commit.
		gp.text = "" + GlobalStatus.sharedInstance.cash;
		gp.Commit();
	}
	
	protected void onTapPointReceived () {
		updateGP();
	}
	
	protected void onGPPurchased () {
		updateGP();
	}
}
