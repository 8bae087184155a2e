/*
 * Builds the world map and the Garden level map by hand as their levels load, and checks
 * navigation, level and shop locks, drag and arrow bounds, the zone-clear story, and handler
 * cleanup. LoadedPlayer saves a fresh player in slot 0 and installs a scene builder for WorldMap,
 * LevelMap_Garden and StoryScene; other scenes get only a camera. Pass edits the player's level
 * status directly, so the next load of the level map reads the change. Go and OpenLevelMap
 * navigate, and Loaded waits until the scene is up and taking touches. Taps go by object name
 * through GameObject.Find, so object names in the builders are part of what the tests use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MapTests
{
	// A saved Kaeden in slot 0 on the title; the map scenes are built as their levels load.
	static Player LoadedPlayer()
	{
		Play.Reset();
		Play.Boot();
		Player player = new Player(CareerIndex.Hammer);
		player.saveIndex = 0;
		SharedData.setCurrentPlayer(player);
		SharedData.savePlayer(player);
		Host.sceneBuilder = level => {
			Play.MakeCamera();
			if (level == "WorldMap") BuildWorldMap();
			if (level == "LevelMap_Garden") BuildLevelMap();
			if (level == "StoryScene") new GameObject("StoryScene").AddComponent<StoryScene>();
		};
		return player;
	}

	/// <summary>
	/// Marks a zone-0 level passed with a grade and a 65-second best time, which the dialog shows
	/// as 01:05.
	/// </summary>
	static void Pass(Player player, int level, int grade)
	{
		LevelStatus status = player.zoneStatusList[0].levelStatusList[level];
		status.isPassed = true;
		status.grade = grade;
		status.bestGameDuration = 65;
	}

	/// <summary>
	/// Waits up to 20 seconds for the scene with touch dispatch on, then three more seconds.
	/// </summary>
	static void Loaded(string scene)
	{
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == scene && TouchEventDispacher.sharedInstance.isDispaching, 20));
		Host.Run(3);
	}

	static void Go(string scene)
	{
		NavigationController.sharedInstance.pushScene(scene);
		Loaded(scene);
	}

	static void Tap(string name) { Play.Tap(GameObject.Find(name)); Host.Run(2); }

	/// <summary>
	/// Reads the sprite name currently set on the named object.
	/// </summary>
	static string SpriteName(string name)
	{
		tk2dSprite s = GameObject.Find(name).GetComponent<tk2dSprite>();
		return s.collection.spriteNames[s.spriteId];
	}

	// A square button wired as in the inspector; one left inactive wakes when first shown, as in a scene.
	static T Button<T>(string name, float x, float y, float size = 0.2f, Transform parent = null, bool active = true) where T : HTOButton
	{
		GameObject go = new GameObject(name);
		go.active = false;
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		T button = go.AddComponent<T>();
		button.buttonType = HTOButton.HTOType.Rectangle;
		foreach (string param in new[] { "param0", "param1" }) {
			// typeof(HTOButton) is used instead of T because reflection on a derived type does not
			// return a base class's private fields.
			typeof(HTOButton).GetField(param, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(button, size);
		}
		go.active = active;
		return button;
	}

	static void BuildWorldMap()
	{
		// The scroll bar stays inactive until init has run; its content is twice as wide as the
		// visible rect.
		GameObject scroll = new GameObject("map scroll");
		scroll.active = false;
		ScrollBar bar = scroll.AddComponent<ScrollBar>();
		bar.addGestureRecognizerName = "Scroll Map";
		bar.init(new Rect(0, 0, 1, 1), new Vector2(2, 1), 1);
		scroll.active = true;

		GameObject go = new GameObject("WorldMap");
		go.active = false;
		WorldMap map = go.AddComponent<WorldMap>();
		// One scroll position per zone: 0 for zone 0 and -1 for zone 1.
		map.zonePositions = new List<float> { 0, -1 };
		map.mapScrollBar = bar;
		map.goButton = Button<SpriteHTOButton>("go button", 0, -0.6f);
		map.goButton.spriteNames = new string[0];
		map.charIcon = Play.Sprite(new GameObject("char icon"));
		map.map = Play.Sprite(bar.content.gameObject);
		map.zoneSprites = new[] { Play.Sprite(new GameObject("zone 0")), Play.Sprite(new GameObject("zone 1")) };
		map.zoneName = new GameObject("zone name").AddComponent<tk2dTextMesh>();
		// These four buttons are only created and named here; the tests tap them by name.
		string[] ui = { "arrow left", "arrow right", "back btn", "char btn" };
		for (int i = 0; i < ui.Length; i++) {
			Button<HTOButton>(ui[i], 0.4f * i - 0.6f, 0.8f);
		}
		go.active = true;
	}

	static void BuildLevelMap()
	{
		// A size-3 button left inactive; the gold-panel test expects it present while the panel is
		// open and gone after.
		GameObject separating = Button<HTOButton>("separating btn", 0, 0, 3, null, false).gameObject;
		// Instantiated from the "Dialog" resource so its object is named "Dialog(Clone)", the path
		// one test reads the grade sprite from.
		Dialog dialog = ((GameObject)Object.Instantiate(Resources.Load("Dialog"))).GetComponent<Dialog>();
		Dialog shopDialog = Dialog.create();
		GameObject grade = new GameObject("grade");
		grade.transform.parent = dialog.transform;
		Play.Sprite(grade);

		GameObject grid = new GameObject("Grid");
		// Four level buttons on a diagonal, each with level info whose nextDirection is its index.
		for (int i = 0; i < 4; i++) {
			HTOButton btn = Button<HTOButton>("level btn " + i, 0.3f * i - 0.45f, 0.3f * i - 0.45f, 0.2f, grid.transform);
			Play.Sprite(btn.gameObject);
			btn.gameObject.AddComponent<LevelMapLevelInfo>().nextDirection = i;
		}
		string[] ui = { "back btn", "char btn", "get gp btn", "arrow up", "arrow down", "arrow left", "arrow right" };
		List<HTOButton> buttons = new List<HTOButton>();
		for (int i = 0; i < ui.Length; i++) {
			buttons.Add(Button<HTOButton>(ui[i], 0.2f * i - 0.6f, 0.88f, 0.15f));
		}
		// Three shops share one dialog, used for the locked-shop message.
		for (int i = 0; i < 3; i++) {
			LevelMapShop shop = Button<HTOButton>("shop " + i, 0.3f * i - 0.3f, -0.85f).gameObject.AddComponent<LevelMapShop>();
			shop.index = i;
			shop.dialog = shopDialog;
		}

		GameObject go = new GameObject("LevelMap");
		go.active = false;
		LevelMap map = go.AddComponent<LevelMap>();
		map.grid = grid.transform;
		map.background = new GameObject("background").transform;
		map.minGridPos = new Vector2(-0.5f, -0.5f);
		map.maxGridPos = new Vector2(0.5f, 0.5f);
		map.charWalkIcon = Play.Sprite(new GameObject("walk icon"));
		map.buttons = buttons;
		map.separatingButton = separating;
		map.bgmName = "map";
		map.dialog = dialog;
		map.levelButtonEnableSpriteName = "areamap_ui_0";
		map.levelButtonDisableSpriteName = "areamap_ui_6";
		map.gp = new GameObject("gp").AddComponent<tk2dTextMesh>();
		// The clear indicator sits on the level map root with required level 3 and its own clear
		// sprite name.
		ZoneClearIndicator clear = go.AddComponent<ZoneClearIndicator>();
		clear.requiredLevel = 3;
		clear.indicatingAnimatedSprite = new GameObject("indicator anim").AddComponent<tk2dAnimatedSprite>();
		clear.indicatingSprite = Play.Sprite(new GameObject("indicator"));
		clear.clearSpriteName = "areamap_ui_4";
		clear.sfxName = "clear";
		go.active = true;
	}

	static string ZoneName() { return GameObject.Find("zone name").GetComponent<tk2dTextMesh>().committedText; }
	// As a loaded save enters zone 0: the world map under the level map.
	static void OpenLevelMap()
	{
		SharedData.selectedZoneIndex = 0;
		NavigationController.sharedInstance.pushSceneName("WorldMap");
		NavigationController.sharedInstance.goScene("LevelMap_Garden");
		Loaded("LevelMap_Garden");
	}

	[Fact]
	public void WorldMapGoesIntoZoneZeroOrCharacterStatusAndBack()
	{
		LoadedPlayer();
		Go("WorldMap");
		// With no zone passed, the right arrow cannot leave zone 0.
		Assert.Equal("Whispering Garden", ZoneName());
		Tap("arrow right");
		Assert.Equal("Whispering Garden", ZoneName());

		Tap("char btn");
		Loaded("CharacterStatus");
		NavigationController.sharedInstance.popScene();
		Loaded("WorldMap");

		Tap("go button");
		Loaded("LevelMap_Garden");
		// The go button enters zone 0's level map and selects zone 0.
		Assert.Equal(0, SharedData.selectedZoneIndex);
		NavigationController.sharedInstance.popScene();
		Loaded("WorldMap");

		Tap("back btn");
		Loaded("SaveLoadScene");
	}

	[Fact]
	public void WorldMapReachesTheZoneAfterAPassedOneButCannotEnterIt()
	{
		Player player = LoadedPlayer();
		// Zone 0 passed and zone 1 latest, so the map opens on zone 1.
		player.zoneStatusList[0].isPassed = true;
		player.latestZoneIndex = 1;
		Go("WorldMap");
		Assert.Equal("Dark Forest", ZoneName());
		Tap("go button");
		Dialog dialog = (Dialog)Object.FindObjectOfType(typeof(Dialog));
		Assert.Equal("Coming soon!", dialog.message.committedText);
		// Zone 1 has no level map yet: a dialog opens and the scene does not change.
		Assert.Equal("WorldMap", Application.loadedLevelName);
		// While the dialog is open the arrows are ignored.
		Tap("arrow left");
		Assert.Equal("Dark Forest", ZoneName());

		Play.Tap(dialog.yesButton.gameObject);
		Host.Run(1);
		Tap("arrow left");
		Assert.Equal("Whispering Garden", ZoneName());
		// Zone 0 is the lower bound, so the second left arrow changes nothing.
		Tap("arrow left");
		Assert.Equal("Whispering Garden", ZoneName());
		Tap("arrow right");
		Assert.Equal("Dark Forest", ZoneName());
	}

	[Fact]
	public void LevelMapStartsAnOpenLevelFromItsDialog()
	{
		Player player = LoadedPlayer();
		Pass(player, 0, 1);
		player.latestLevelIndexes[0] = 1;
		OpenLevelMap();
		// A passed level, the open next level, and the walk icon as a child of the latest level's
		// button.
		Assert.Equal("area_map_asset_33_a", SpriteName("level btn 0"));
		Assert.Equal("areamap_ui_0", SpriteName("level btn 1"));
		Assert.Equal("char_walk_1_b", SpriteName("Grid/level btn 1/walk icon"));

		Tap("level btn 0");
		Dialog dialog = LevelMap.sharedInstance.dialog;
		Assert.Equal("Garden Gate", dialog.title.committedText);
		Assert.Equal("Best Time 01:05", dialog.message.committedText);
		// Grade 1 shows this grade sprite.
		Assert.Equal("areamap_ui_3", SpriteName("Dialog(Clone)/grade"));
		Play.Tap(dialog.noButton.gameObject);
		Host.Run(1);

		Tap("level btn 1");
		Assert.Equal("Rat Nest", dialog.title.committedText);
		Assert.Equal("NEW LEVEL", dialog.message.committedText);
		Play.Tap(dialog.yesButton.gameObject);
		Loaded("GardenStage");
		// Starting from the dialog loads the stage with level 1 selected.
		Assert.Equal(1, SharedData.selectedLevelIndex);
	}

	[Fact]
	public void LevelMapLocksLevelsAndShopsByRequiredLevel()
	{
		Player player = LoadedPlayer();
		Pass(player, 0, 0);
		OpenLevelMap();
		// With only level 0 passed, levels 2 and 3 show the disabled sprite, and tapping one opens
		// no dialog.
		Assert.Equal("areamap_ui_6", SpriteName("level btn 2"));
		Assert.Equal("areamap_ui_6", SpriteName("level btn 3"));
		Dialog dialog = LevelMap.sharedInstance.dialog;
		Tap("level btn 2");
		Assert.False(dialog.gameObject.active);

		Tap("shop 2");
		dialog = GameObject.Find("shop 2").GetComponent<LevelMapShop>().dialog;
		Assert.Equal("Unlock this shop to get more accessory", dialog.message.committedText);
		Play.Tap(dialog.yesButton.gameObject);
		Host.Run(1);
		Tap("shop 0");
		Loaded("CharacterStatus");
		// The shop sets the static targets that CharacterStatus reads when it opens.
		Assert.Equal(ScrollSelectPanel.TagType.Shop, ScrollSelectPanel.targetTagType);
		Assert.Equal(GameUnitType.Weapon, ScrollSelectPanel.targetGameUnitType);
		Assert.Equal(CharacterStatus.PanelMode_Manage, CharacterStatus.targetPanelIndex);

		// Once its required level 2 is passed, shop 2 opens on the map it comes back to.
		Pass(player, 2, 0);
		NavigationController.sharedInstance.popScene();
		Loaded("LevelMap_Garden");
		Tap("shop 2");
		Loaded("CharacterStatus");
		Assert.Equal(GameUnitType.Item, ScrollSelectPanel.targetGameUnitType);
	}

	[Fact]
	public void LevelMapDragAndArrowsStayWithinTheBounds()
	{
		LoadedPlayer();
		OpenLevelMap();
		Transform grid = GameObject.Find("Grid").transform;
		Transform background = GameObject.Find("background").transform;
		// 0.45 puts level btn 0, at local (−0.45, −0.45), at the world origin.
		Assert.Equal(new Vector3(0.45f, 0.45f, 0), grid.position);

		// 240 px is half a world unit (steps past the 40 px threshold): the grid moves half of it.
		Play.Drag(new Vector2(320, 300), new Vector2(80, 300), 4);
		// 0.45 − 0.25 = 0.2; the background moves half as far as the grid.
		Assert.Equal(0.2f, grid.position.x, 4);
		Assert.Equal(0.1f, background.position.x, 4);
		Play.Drag(new Vector2(100, 300), new Vector2(600, 300), 4);
		// A drag past the bound stops at maxGridPos 0.5, with the background at 0.25.
		Assert.Equal(0.5f, grid.position.x, 4);
		Assert.Equal(0.25f, background.position.x, 4);

		Tap("arrow right");
		// Each arrow tap moves the grid 0.1: 0.5 → 0.4 on x, 0.45 → 0.25 on y after two ups.
		Assert.Equal(0.4f, grid.position.x, 4);
		Tap("arrow up");
		Tap("arrow up");
		Assert.Equal(0.25f, grid.position.y, 4);
		for (int i = 0; i < 2; i++) {
			Play.Drag(new Vector2(600, 800), new Vector2(40, 100), 4);
		}
		// Large drags stop at minGridPos, with the background again at half.
		Assert.Equal(new Vector3(-0.5f, -0.5f, 0), grid.position);
		Assert.Equal(new Vector3(-0.25f, -0.25f, 0), background.position);
	}

	[Fact]
	public void ZoneClearIsMarkedSavedAndToldOnce()
	{
		Player player = LoadedPlayer();
		for (int i = 0; i < 4; i++) {
			Pass(player, i, 0);
		}
		OpenLevelMap();
		// Opening the map with all four levels passed marks the zone passed and saves it with
		// latest zone 1.
		Assert.True(player.zoneStatusList[0].isPassed);
		Assert.True(SharedData.loadPlayer(0).zoneStatusList[0].isPassed);
		Assert.Equal(1, SharedData.loadPlayer(0).latestZoneIndex);

		// The clear story plays, then the world map opens on the next zone.
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "StoryScene", 10));
		Assert.Equal("KaedenGardenStoryEnd", StoryScene.prefabName);
		Assert.Equal(1, player.latestZoneIndex);
		Loaded("WorldMap");
		Assert.Equal("Dark Forest", ZoneName());

		OpenLevelMap();
		// On a later visit the indicator shows the clear sprite, and eight seconds pass without
		// the story playing again.
		Assert.Equal("areamap_ui_4", SpriteName("indicator"));
		Host.Run(8);
		Assert.Equal("LevelMap_Garden", Application.loadedLevelName);
	}

	[Fact]
	public void LevelMapLeavesNoGoldPanelHandlerBehind()
	{
		LoadedPlayer();
		OpenLevelMap();
		tk2dTextMesh gp = LevelMap.sharedInstance.gp;
		Assert.Equal("0", gp.committedText);
		TapjoyController.testGivePoints(25);
		// The gold shown on the map updates once the 25 points are polled in.
		Assert.True(Host.RunUntil(() => gp.committedText == "25", 11));
		// Opened and closed twice, so a handler added on each open would show up after leaving.
		for (int i = 0; i < 2; i++) {
			Tap("get gp btn");
			Assert.True(GameObject.Find("separating btn") != null);
			Play.Tap(GameObject.Find("GetSCGPPanel/dialog/close btn"));
			Host.Run(1);
			Assert.Null(GameObject.Find("separating btn"));
		}
		NavigationController.sharedInstance.popScene();
		Loaded("WorldMap");
		// After leaving the map, no onFinish handler may still target a LevelMap; a null event
		// counts as none.
		Assert.DoesNotContain(GetGPPanel.onFinish == null ? new Delegate[0] : GetGPPanel.onFinish.GetInvocationList(), d => d.Target is LevelMap);
	}
}
