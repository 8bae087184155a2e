/*
 * Drives the title level end to end. The host's scene builder calls BuildTitle whenever that level
 * loads, and Save writes players into slots as the game does. BootAndTapToStart then boots, waits
 * for the title to appear and taps through it. The tests cover slot display, deletion through a
 * confirm dialog, starting in an empty slot, continue routing to a scene with a given navigation
 * stack, and the settings and gold panels. StoredStatus reads GlobalStatus back from storage, so
 * the checks see what was saved and not only what is in memory.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

// Title level "SaveLoadScene": tap to start, save slots (new, load, delete), settings, get gp.
public class TitleTests
{
	/// <summary>
	/// BuildTitle reassigns this every time the title is built, so after returning to the title it
	/// refers to the new instance.
	/// </summary>
	static SaveLoadScene title;

	/// <summary>
	/// The position is set after the parent, so x and y are world coordinates; a null parent makes
	/// a root object.
	/// </summary>
	static GameObject Obj(string name, Transform parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// Adds an HTOButton with a w by h rectangular hit area at the given position.
	/// </summary>
	static HTOButton Button(string name, Transform parent, float x, float y, float w, float h)
	{
		HTOButton b = Obj(name, parent, x, y).AddComponent<HTOButton>();
		b.setParams(HTOButton.HTOType.Rectangle, w, h);
		return b;
	}

	/// <summary>
	/// The new child sits at world origin, not at the parent's position.
	/// </summary>
	static T Add<T>(string name, Transform parent) where T : Component { return Obj(name, parent, 0, 0).AddComponent<T>(); }

	/// <summary>The objects the title level holds, wired as its scene does; one slot row, cloned into three.</summary>
	static void BuildTitle()
	{
		tk2dSpriteCollectionData sprites = TK2DUtility.sharedInstance.getSpriteCollectionDataByName("SceneSpriteCollection3");
		Transform panel = Obj("save record panel", null, 0, 0).transform;
		Transform r = Obj("save record", panel, 0, 0.6f).transform;
		SaveRecordDialog record = r.gameObject.AddComponent<SaveRecordDialog>();
		record.btn = Button("btn", r, -0.2f, 0.6f, 0.8f, 0.3f).gameObject;
		record.deleteBtn = Button("del", r, 0.5f, 0.6f, 0.2f, 0.2f).gameObject;
		record.noSave = Obj("no save", r, 0, 0);
		record.corners = Obj("corners", r, 0, 0);
		record.bg = Add<tk2dSprite>("bg", r);
		record.icon = Add<tk2dSprite>("icon", r);
		// Both sprites share the scene collection, which lets SpriteName turn their ids into names
		// such as titlescreen_ui_e.
		record.bg.collection = record.icon.collection = sprites;
		record.lv = Add<tk2dTextMesh>("lv", r);
		record.zone = Add<tk2dTextMesh>("zone", r);
		// Tests find this button by its name "back" through GameObject.Find, so the name must stay
		// unique.
		Button("back", panel, 0, -0.9f, 0.4f, 0.1f);

		// The panel sits in its dialog, which hides it before the panel starts.
		Dialog settingDialog = ((GameObject)Object.Instantiate(Resources.Load("Dialog"))).GetComponent<Dialog>();
		Transform settings = Obj("setting panel", settingDialog.transform, 0, 0).transform;
		SettingPanel setting = settings.gameObject.AddComponent<SettingPanel>();
		HTOButton[] b = new HTOButton[4];
		string[] names = { "music on", "music off", "sfx on", "sfx off" };
		for (int i = 0; i < 4; i++) {
			// The buttons form a two by two grid, with on at x -0.3 and off at 0.3, music at y 0.3
			// and sfx at 0.1; for i = 3 that places sfx off at (0.3, 0.1).
			b[i] = Button(names[i], settings, i % 2 == 0 ? -0.3f : 0.3f, i < 2 ? 0.3f : 0.1f, 0.25f, 0.15f);
			// Each button carries a sprite because the settings test reads each button's state
			// from its sprite colour.
			b[i].gameObject.AddComponent<tk2dSprite>();
		}
		setting.musicOn = b[0]; setting.musicOff = b[1]; setting.sfxOn = b[2]; setting.sfxOff = b[3];

		HTOButton tapToStart = Button("tap to start", null, 0, -0.6f, 1.2f, 0.3f);
		// A full 2 by 2 button; the slot test checks that it is active while the delete confirm is
		// open.
		GameObject separate = Button("separate", null, 0, 0, 2, 2).gameObject;
		GameObject gpPanel = Obj("gp panel", null, 0, 0);
		title = new GameObject("SaveLoadScene").AddComponent<SaveLoadScene>();
		title.saveRecordPanel = panel;
		title.saveRecordDialogs = new List<SaveRecordDialog> { record };
		title.settingPanelDialog = settingDialog;
		title.titleAnimation0 = Add<Animation>("title 0", null);
		title.titleAnimation1 = Add<Animation>("title 1", null);
		title.tapToStart = tapToStart.gameObject;
		title.tapToStartButton = tapToStart;
		title.startButton = Button("start", null, 0, 0.2f, 0.3f, 0.15f);
		title.continueButton = Button("continue", null, 0, 0, 0.3f, 0.15f);
		title.settingButton = Button("setting", null, -0.4f, -0.8f, 0.3f, 0.15f);
		title.tapjoyButton = Button("get gp", null, 0.4f, -0.8f, 0.3f, 0.15f);
		title.buttonParticle = Add<ParticleEmitter>("button particle", null);
		title.gpPanel = gpPanel;
		title.gp = Add<tk2dTextMesh>("gp", gpPanel.transform);
		title.separateButton = separate;
		// Both start hidden, and the scene shows tapToStart later, which is why BootAndTapToStart
		// runs three seconds before tapping.
		tapToStart.gameObject.SetActiveRecursively(false);
		separate.active = false;
	}

	/// <summary>A save in the slot, stored as career selection and the stages do; latest marks it as such.</summary>
	static void Save(int slot, CareerIndex career, bool firstPassed, bool inventoryDone, int zone, int exp, bool latest)
	{
		// The slot is set on the player before saving, which decides the file it is stored in.
		Player p = new Player(career);
		p.saveIndex = slot;
		p.getLevelStatusList(0)[0].isPassed = firstPassed;
		p.isInventoryTutorialCompleted = inventoryDone;
		p.latestZoneIndex = zone;
		p.exp = exp;
		// updateLevel follows exp, so with exp 60 the slot shows level 2 and with 0 it shows level
		// 1, as the slot test reads.
		p.updateLevel();
		SharedData.setCurrentPlayer(p);
		SharedData.savePlayer(p);
		// Current is cleared after saving so the title boots without a current player.
		SharedData.setCurrentPlayer(null);
		if (latest) {
			// Only a latest save writes latestSaveIndex to GlobalStatus, which is what makes
			// continue appear.
			GlobalStatus.sharedInstance.latestSaveIndex = slot;
			GlobalStatus.Save();
		}
	}

	/// <summary>Boots to the title (a camera in every level) and taps "tap to start" once it shows.</summary>
	static void BootAndTapToStart()
	{
		// This replaces the builder: every level gets a camera, and the title level also gets its
		// objects rebuilt.
		Host.sceneBuilder = level => {
			Play.MakeCamera();
			if (level == "SaveLoadScene")
				BuildTitle();
		};
		Play.Boot();
		Host.Run(3);
		Play.Tap(title.tapToStart);
		// Tapping hides tap to start and shows the start, setting and get gp buttons.
		Assert.False(title.tapToStart.active);
		Assert.True(title.startButton.gameObject.active && title.settingButton.gameObject.active && title.tapjoyButton.gameObject.active);
	}

	static void TapAndWait(GameObject button, float seconds) { Play.Tap(button); Host.Run(seconds); }

	/// <summary>
	/// Runs the host for at most five seconds, returning false if the level never loads.
	/// </summary>
	static bool GoesTo(string level) { return Host.RunUntil(() => Application.loadedLevelName == level, 5); }

	static GlobalStatus StoredStatus() { return EncryptedData.LoadObject<GlobalStatus>("GlobalStatus"); }

	static Dialog DeleteConfirm()
	{
		// Returns the active dialog showing the delete question, or null when none is open.
		foreach (Dialog d in Object.FindObjectsOfType(typeof(Dialog)))
			if (d.gameObject.active && d.message.committedText == "Are you sure to delete?")
				return d;
		return null;
	}

	static string SpriteName(tk2dSprite s) { return s.collection.spriteNames[s.spriteId]; }

	[Fact]
	public void SlotsShowDeleteStartNewAndLoad()
	{
		Play.Reset();
		// Slot 0 holds Hammer with no progress, slot 2 holds Magic with exp 60 in zone 1 and is
		// marked latest, and slot 1 stays empty.
		Save(0, CareerIndex.Hammer, false, false, 0, 0, false);
		Save(2, CareerIndex.Magic, true, true, 1, 60, true);
		BootAndTapToStart();
		Assert.True(title.continueButton.gameObject.active);

		// A banner is created on the title and destroyed once the slot panel opens.
		Assert.Equal(new[] { "createBanner 0,0" }, MoPubController.calls);
		TapAndWait(title.startButton.gameObject, 0.6f);
		Assert.True(title.saveRecordPanel.gameObject.active);
		Assert.Equal(new[] { "createBanner 0,0", "destroyBanner" }, MoPubController.calls);
		SaveRecordDialog[] rows = title.saveRecordDialogs.ToArray();
		// rows[1] is the empty slot, so level and zone text are read from rows 0 and 2 only.
		Assert.Equal(new[] { "1", "2" }, new[] { rows[0].lv.committedText, rows[2].lv.committedText });
		Assert.Equal(new[] { "Whispering Garden", "Dark Forest" }, new[] { rows[0].zone.committedText, rows[2].zone.committedText });
		Assert.Equal("char_icon_2", SpriteName(rows[2].icon));
		Assert.Equal("titlescreen_ui_e", SpriteName(rows[2].bg));
		// An empty slot shows its no save marker, hides delete and uses background f instead of e.
		Assert.True(rows[1].noSave.active);
		Assert.False(rows[1].deleteBtn.active);
		Assert.Equal("titlescreen_ui_f", SpriteName(rows[1].bg));

		// No keeps the slot; yes removes its files and, as it was the latest, continue.
		TapAndWait(rows[2].deleteBtn, 0.6f);
		Dialog confirm = DeleteConfirm();
		Assert.True(title.separateButton.active);
		TapAndWait(confirm.noButton.gameObject, 0.5f);
		Assert.False(title.separateButton.active);
		Assert.True(SharedData.isSaveRecordExist(2));
		TapAndWait(rows[2].deleteBtn, 0.6f);
		// A tap elsewhere while the dialog closes keeps the yes.
		Play.Tap(confirm.yesButton.gameObject);
		TapAndWait(title.separateButton, 0.5f);
		Assert.False(SharedData.isSaveRecordExist(2));
		Assert.True(rows[2].noSave.active);
		Assert.False(rows[2].deleteBtn.active);
		Assert.False(title.continueButton.gameObject.active);
		// Deleting the latest slot writes -1 to storage as well.
		Assert.Equal(-1, StoredStatus().latestSaveIndex);

		// An empty slot starts a new game in it.
		Play.Tap(rows[1].btn);
		Assert.True(GoesTo("careerSelection"));
		Assert.Equal(1, SharedData.currentSaveIndex);

		// Back on the title, a filled slot loads and routes: first level not passed gives its level.
		NavigationController.sharedInstance.popScene();
		Assert.True(GoesTo("SaveLoadScene"));
		// The title was rebuilt, so tap to start must be waited for and tapped again.
		Host.Run(3);
		Play.Tap(title.tapToStart);
		Assert.False(title.continueButton.gameObject.active);
		TapAndWait(title.startButton.gameObject, 0.6f);
		Play.Tap(title.saveRecordDialogs[0].btn);
		// Slot 0's first level is not passed, so loading it routes to GardenTutorial with WorldMap
		// and LevelMap_Garden pushed below it.
		Assert.True(GoesTo("GardenTutorial"));
		Assert.Equal(new[] { "SaveLoadScene", "WorldMap", "LevelMap_Garden" }, NavigationController.sharedInstance.sceneNameStack);
		Assert.Equal(CareerIndex.Hammer, SharedData.currentPlayer.career);
		// Loading a slot makes it the stored latest.
		Assert.Equal(0, StoredStatus().latestSaveIndex);

		// Saving a player other than the current one stores that player.
		Player other = new Player(CareerIndex.Magic);
		other.saveIndex = 2;
		SharedData.savePlayer(other);
		Assert.Equal(CareerIndex.Magic, SharedData.loadPlayer(2).career);
	}

	/// <summary>
	/// Each row gives slot, first level passed, inventory tutorial done, zone, the expected scene
	/// and the stack under it. A passed first level without the inventory tutorial gives
	/// CharacterStatus. Both done in zone 1 gives WorldMap right over the title, and both done in
	/// zone 0 gives LevelMap_Garden over WorldMap.
	/// </summary>
	[Theory]
	[InlineData(2, true, false, 0, "CharacterStatus", "SaveLoadScene WorldMap LevelMap_Garden")]
	[InlineData(1, true, true, 1, "WorldMap", "SaveLoadScene")]
	[InlineData(2, true, true, 0, "LevelMap_Garden", "SaveLoadScene WorldMap")]
	public void ContinueLoadsTheLatestAndRoutes(int slot, bool firstPassed, bool inventoryDone, int zone, string level, string stack)
	{
		Play.Reset();
		Save(slot, CareerIndex.Hammer, firstPassed, inventoryDone, zone, 0, true);
		BootAndTapToStart();
		Play.Tap(title.continueButton.gameObject);
		Assert.True(GoesTo(level));
		Assert.Equal(new[] { "createBanner 0,0", "destroyBanner" }, MoPubController.calls);
		// The stack string is space separated and listed from the title upward.
		Assert.Equal(stack.Split(' '), NavigationController.sharedInstance.sceneNameStack);
		Assert.Equal(slot, SharedData.currentPlayer.saveIndex);
		// The saved latestZoneIndex becomes the selected zone.
		Assert.Equal(zone, SharedData.selectedZoneIndex);
	}

	[Fact]
	public void DeletingKeepsContinueForAnotherSlotAndWithNoSaveStartGoesToSlotZero()
	{
		Play.Reset();
		Save(0, CareerIndex.Hammer, true, true, 0, 0, true);
		Save(2, CareerIndex.Hammer, true, true, 0, 0, false);
		BootAndTapToStart();
		TapAndWait(title.startButton.gameObject, 0.6f);
		// Slot 2 is not the latest, so deleting it leaves continue showing and latestSaveIndex at
		// 0.
		TapAndWait(title.saveRecordDialogs[2].deleteBtn, 0.6f);
		TapAndWait(DeleteConfirm().yesButton.gameObject, 0.5f);
		Assert.True(title.continueButton.gameObject.active);
		Assert.Equal(0, StoredStatus().latestSaveIndex);
		// Deleting slot 0, the latest, hides continue and stores -1.
		TapAndWait(title.saveRecordDialogs[0].deleteBtn, 0.6f);
		TapAndWait(DeleteConfirm().yesButton.gameObject, 0.5f);
		Assert.False(title.continueButton.gameObject.active);
		Assert.Equal(-1, StoredStatus().latestSaveIndex);

		// Back closes the slot panel and enables start again.
		TapAndWait(GameObject.Find("back"), 0.1f);
		Assert.False(title.saveRecordPanel.gameObject.active);
		Assert.True(title.startButton.enabled);
		// With no saves, start goes straight to careerSelection in slot 0, so only the title sits
		// under it.
		Play.Tap(title.startButton.gameObject);
		Assert.True(GoesTo("careerSelection"));
		Assert.Equal(0, SharedData.currentSaveIndex);
		Assert.Equal(new[] { "SaveLoadScene" }, NavigationController.sharedInstance.sceneNameStack);
	}

	[Fact]
	public void SettingsSwitchSoundAndSaveOnCloseThenGetGpOpensTheGoldPanel()
	{
		Play.Reset();
		BootAndTapToStart();
		Dialog dialog = title.settingPanelDialog;
		TapAndWait(title.settingButton.gameObject, 0.6f);
		Assert.True(dialog.gameObject.active);
		SettingPanel panel = dialog.GetComponentInChildren<SettingPanel>();
		// Start is disabled while the settings dialog is open.
		Assert.False(title.startButton.enabled);

		TapAndWait(panel.musicOff.gameObject, 0.1f);
		TapAndWait(panel.sfxOff.gameObject, 0.1f);
		Assert.False(Utility.isMusicEnabled);
		Assert.False(Utility.isSFXEnabled);
		// The chosen state's button is lit and disabled; the other one is greyed and can be tapped.
		foreach (HTOButton off in new[] { panel.musicOff, panel.sfxOff }) {
			Assert.False(off.enabled);
			Assert.Equal(Color.white, off.GetComponent<tk2dSprite>().color);
		}
		foreach (HTOButton on in new[] { panel.musicOn, panel.sfxOn }) {
			Assert.True(on.enabled);
			Assert.Equal(Color.gray, on.GetComponent<tk2dSprite>().color);
		}

		// Closing with yes writes both sound flags to stored GlobalStatus and enables start again.
		TapAndWait(dialog.yesButton.gameObject, 0.5f);
		Assert.False(dialog.gameObject.active);
		Assert.False(StoredStatus().isMusicEnabled || StoredStatus().isSFXEnabled);
		Assert.True(title.startButton.enabled);

		// Get gp opens the GetGPPanel dialog, which also disables start.
		TapAndWait(title.tapjoyButton.gameObject, 0.6f);
		GameObject gold = GameObject.Find("GetGPPanel");
		Assert.NotNull(gold);
		Assert.True(gold.GetComponent<GetGPPanel>().dialog.gameObject.active);
		Assert.False(title.startButton.enabled);

		// Offer wall points, polled every 10 s, become gold pieces shown on the title.
		Assert.Equal("0", title.gp.committedText);
		TapjoyController.testGivePoints(25);
		// Eleven seconds covers one full ten second poll; the 25 points are added to cash and
		// shown on the title.
		Assert.True(Host.RunUntil(() => title.gp.committedText == "25", 11));
		Assert.Equal(25, GlobalStatus.sharedInstance.cash);
	}
}
