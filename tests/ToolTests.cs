/*
 * Tests the small utility components one at a time, each on a host reset before the test (the
 * object pool test uses no host). Components covered are: slot save tools, an effect preview, a
 * drag scroll bar with glide, sprite swapping, a grid depth sorter with its context menu, a
 * keyboard controller on device and in the editor, and an object pool. Also covered are wrapping
 * movement, fade and effect players, a pitched sound manager, delayed removal of a renderer and an
 * attack warning's colour loop. Most tests build a few GameObjects, add the component, step or run
 * the host for set times, and check positions, colours or counts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

public class ToolTests
{
	/// <summary>
	/// Records what the keyboard controller reports: each text change adds the text and a stop adds
	/// "stop".
	/// </summary>
	public class KeyboardReceiver : MonoBehaviour
	{
		public List<string> heard = new List<string>();
		void onKeyboardValueDidChange(KeyboardController k) { heard.Add(k.text); }
		void onKeyboardDidStop(KeyboardController k) { heard.Add("stop"); }
	}

	/// <summary>
	/// Clicks the GUI button with that label, then steps one frame so the click is handled.
	/// </summary>
	static void Click(string label) { Host.ClickGUI(label); Host.Step(); }

	/// <summary>
	/// Makes a child at local y and z, named after y.
	/// </summary>
	static GameObject Child(Transform parent, float y, float z)
	{
		GameObject go = new GameObject("c" + y);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(0, y, z);
		return go;
	}

	[Fact]
	public void Test2CreatesLoadsAndClearsSlotZeroAndClearPlayerPrefsWipesAll()
	{
		Play.Reset();
		new GameObject("Test2").AddComponent<Test2>();
		// Create stores a Magic player in slot 0 and makes it current.
		Click("Create");
		Assert.True(SharedData.isSaveRecordExist(0));
		Assert.Equal(CareerIndex.Magic, SharedData.currentPlayer.career);
		SharedData.setCurrentPlayer(new Player(CareerIndex.Hammer));
		// Load replaces the Hammer set just before with slot 0's saved player.
		Click("Load");
		Assert.Equal(CareerIndex.Magic, SharedData.currentPlayer.career);
		Assert.Equal(0, SharedData.currentPlayer.saveIndex);
		Click("Clear");
		Assert.False(SharedData.isSaveRecordExist(0));

		// Saved again so the wipe has a save file to remove.
		SharedData.savePlayer(SharedData.currentPlayer);
		PlayerPrefs.SetInt("x", 1);
		new GameObject("clear").AddComponent<ClearPlayerPrefs>();
		Host.Step();
		Assert.False(PlayerPrefs.HasKey("x"));
		// ClearPlayerPrefs deletes the preferences and also empties the save root folder.
		Assert.Empty(Directory.GetFiles(SaveController.rootPath));
	}

	[Fact]
	public void VFXPreviewEmitsItsStoppedEmittersOncePerPressAtThePointer()
	{
		Play.Reset();
		for (int i = 0; i < 5; i++) {
			new GameObject("preview").AddComponent<VFXPreview>().index = i;
		}
		Host.Step();
		GameObject vfx = GameObject.Find("VFX_Weapon_Hammer_hit_2(Clone)");
		Assert.NotNull(GameObject.Find("VFX_Weapon_Hammer_hit(Clone)"));
		Assert.NotNull(GameObject.Find("VFX_Weapon_Hammer_hit_4(Clone)"));
		// The effect's three emitters start with emit off, so the preview controls when they fire.
		ParticleEmitter[] emitters = vfx.GetComponentsInChildren<ParticleEmitter>();
		Assert.Equal(3, emitters.Length);
		Assert.All(emitters, e => Assert.False(e.emit));

		Vector2 point = new Vector2(480, 720);
		// A press emits once from each emitter and moves the effect to the pointer in world space.
		Host.SetMouse(point, true);
		Host.Run(0.1f);
		Assert.All(emitters, e => Assert.Equal(1, e.emitted));
		Assert.Equal(Utility.ScreenToWorldPoint(point), vfx.transform.position);
		// Holding for 0.1 s adds no emission; only a release followed by a new press gives the
		// second one.
		Host.SetMouse(point, false);
		Host.Step();
		Host.SetMouse(point, true);
		Host.Step();
		Assert.All(emitters, e => Assert.Equal(2, e.emitted));
	}

	[Fact]
	public void TestscrollDragsTheScrollBarThenItGlidesWithTheDragsSpeedToAStop()
	{
		Play.Reset();
		Camera.main.orthographicSize = 5;	// 96 pixels a unit
		ScrollBar2 bar = new GameObject("bar").AddComponent<ScrollBar2>();
		bar.transform.position = new Vector3(3, 1, 0);	// off the origin
		// Shows a 2 by 2 frame over 12 by 2 content.
		bar.init(new Rect(0, 0, 2, 2), new Vector2(12, 2), 1);
		bool stopped = false;
		bar.didScrollBarStopMoving = b => stopped = true;
		new GameObject("testscroll").AddComponent<testscroll>().scrollBar = bar;

		for (int i = 0; i <= 4; i++) {
			// At 96 pixels a unit each 48 pixel step is half a unit, so four steps from 400 to 208
			// move the content 2 units left, to x -2.
			Host.SetMouse(new Vector2(400 - 48 * i, 480), true);
			Host.Step();
		}
		Assert.Equal(-2, bar.content.localPosition.x, 3);
		Host.SetMouse(new Vector2(400 - 48 * 5, 480), false);	// still moving 15 units/s
		Host.Step();
		Host.Step();	// the bar updated before testscroll on the release frame
		Assert.InRange(bar.content.localPosition.x, -2.5f, -2.4f);
		// The glide slows to a stop within a second, between -5 and -6.5, and never moves y.
		Host.Run(1);
		Assert.True(stopped);
		float x = bar.content.localPosition.x;
		Assert.InRange(x, -6.5f, -5f);
		Assert.Equal(0, bar.content.localPosition.y);
		Host.Run(0.5f);
		// Once stopped, a further half second leaves x unchanged.
		Assert.Equal(x, bar.content.localPosition.x);
		Assert.Equal(new Vector3(x, 0, 0), bar.localContentPos());	// frame origin is 0,0
	}

	[Fact]
	public void SwapSpriteMovesEveryChildOntoTheNewSpriteBeforeTheOldGoes()
	{
		Play.Reset();
		tk2dSprite from = new GameObject("old").AddComponent<tk2dSprite>();
		tk2dSprite to = new GameObject("new").AddComponent<tk2dSprite>();
		GameObject[] kids = { Child(from.transform, 1, 0), Child(from.transform, 2, 0), Child(from.transform, 3, 0) };
		TK2DUtility.sharedInstance.swapSprite(from, to);
		// The swap needs a frame: after one step the old sprite is gone and all three children sit
		// under the new one, none destroyed with the old.
		Host.Step();
		Assert.True(from == null);
		Assert.All(kids, k => Assert.False(k == null));
		Assert.All(kids, k => Assert.Same(to.transform, k.transform.parent));
	}

	[Fact]
	public void GridZSorterLeavesInPlayAndItsMenuSortsAndResetsDepth()
	{
		Play.Reset();
		GameObject played = new GameObject("grid");
		played.AddComponent<GridZSorter>();
		Host.Step();
		// In play the sorter removes itself.
		Assert.Null(played.GetComponent<GridZSorter>());

		GameObject edited = new GameObject("edited");
		edited.active = false;	// in the editor: no Awake
		GridZSorter sorter = edited.AddComponent<GridZSorter>();
		sorter.minY = 1;
		sorter.diffY = 2;
		sorter.diffZ = 0.5f;
		GameObject high = Child(edited.transform, 5, 1);
		GameObject low = Child(edited.transform, 1, 0.25f);
		// Menu items are found by their ContextMenu attribute and invoked by reflection.
		MethodInfo[] menu = typeof(GridZSorter).GetMethods().Where(m => m.GetCustomAttribute<ContextMenu>() != null).ToArray();
		menu.Single(m => m.GetCustomAttribute<ContextMenu>().menuItem == "Sort").Invoke(sorter, null);
		// With minY 1, diffY 2 and diffZ 0.5, the child at y 5 and z 1 ends at z 2, the child at y
		// 1 keeps 0.25, and y is untouched.
		Assert.Equal(2, high.transform.localPosition.z, 4);
		Assert.Equal(0.25f, low.transform.localPosition.z, 4);
		Assert.Equal(5, high.transform.localPosition.y);
		// Reset sets every child's z to 0.
		menu.Single(m => m.GetCustomAttribute<ContextMenu>().menuItem == "Reset").Invoke(sorter, null);
		Assert.Equal(0, high.transform.localPosition.z);
		Assert.Equal(0, low.transform.localPosition.z);
	}

	[Fact]
	public void KeyboardControllerSendsTypedTextCutToItsLengthAndTheStop()
	{
		Play.Reset();
		KeyboardReceiver r = new GameObject("field").AddComponent<KeyboardReceiver>();
		KeyboardController k = KeyboardController.sharedInstance;
		k.lengthMax = 4;
		// The device keyboard opens with the initial text, and nothing is reported until the text
		// changes.
		k.startGettingInput(r, "ab");
		iPhoneKeyboard keyboard = iPhoneKeyboard.current;
		Assert.Equal("ab", keyboard.text);
		Host.Step();
		Assert.Empty(r.heard);
		keyboard.text = "abcdefg";
		Host.Step();
		// With lengthMax 4 the longer text is cut on the keyboard itself.
		Assert.Equal("abcd", keyboard.text);
		keyboard.active = false;
		// Closing the keyboard reports the last text and then stop, and ends input.
		Host.Step();
		Assert.Equal(new[] { "abcd", "stop" }, r.heard);
		Assert.False(k.isGettingInput);

		Host.SetPlatform(RuntimePlatform.OSXEditor);
		r.heard.Clear();
		k.lengthMax = 3;
		k.startGettingInput(r, "ab");
		// In the editor, with lengthMax 3, c gives abc, d does not fit and the backspace leaves
		// ab, which is reported once for that frame.
		Host.SetInputString("cd\b");
		Host.Step();
		// x gives abx and the newline stops input, so the y after it is never added.
		Host.SetInputString("x\ny");
		Host.Step();
		Assert.Equal(new[] { "ab", "abx", "stop" }, r.heard);
		Assert.Equal("abx", k.text);
		Assert.False(k.isGettingInput);
	}

	[Fact]
	public void ObjectPoolHandsOutFromTheFrontAndGrowsWhenEmpty()
	{
		int made = 0;
		// Two objects, o0 and o1, are made up front, since the counter reaches o2 only when the
		// pool later runs empty.
		ObjectPool<string> pool = new ObjectPool<string>(p => "o" + made++, 2);
		Assert.Equal("o0", pool.getObject());
		// Added objects go to the back, so o1 is handed out before "back".
		pool.addObject("back");
		Assert.Equal("o1", pool.getObject());
		Assert.Equal("back", pool.getObject());
		Assert.Equal("o2", pool.getObject());
		pool.addObject("a");
		// getAllObjects hands out everything left, so the next get has to make o3.
		Assert.Equal(new[] { "a" }, pool.getAllObjects());
		Assert.Equal("o3", pool.getObject());
	}

	[Fact]
	public void RepeatMoveWrapsIntoItsRange()
	{
		Play.Reset();
		RepeatMove forward = new GameObject("cloud").AddComponent<RepeatMove>();
		forward.transform.position = new Vector3(8, 3, 1);
		forward.minPos = 0; forward.maxPos = 10; forward.speed = 30;
		RepeatMove back = new GameObject("cloud2").AddComponent<RepeatMove>();
		back.transform.position = new Vector3(1, 0, 0);
		back.minPos = 0; back.maxPos = 10; back.speed = -30;
		// In 0.1 s forward moves 3 to 11, past maxPos 10, and wraps to 1 keeping y and z; back
		// moves to -2 and wraps to 8.
		Host.Step(0.1f);
		Assert.Equal(new Vector3(1, 3, 1), forward.transform.position);
		Assert.Equal(8, back.transform.position.x, 4);
	}

	[Fact]
	public void IceFadesInAndOutOnEachReEnableButNotTheFirst()
	{
		Play.Reset();
		GameObject ice = new GameObject("ice");
		tk2dSprite sprite = ice.AddComponent<tk2dSprite>();
		ice.AddComponent<IceAnimationController>().sprite = sprite;
		Host.Step();
		// The first enable starts no fade and alpha stays 1.
		Assert.Null(ice.GetComponent<SpriteColorAnimationPlayer>());
		Assert.Equal(1, sprite.color.a);

		ice.active = false;
		ice.active = true;
		// A re-enable sets alpha to 0 at once, fades up, and is back at 0 within 0.6 s with its
		// player removed.
		Assert.Equal(0, sprite.color.a);
		Host.Run(0.1f);
		Assert.InRange(sprite.color.a, 0.2f, 0.8f);
		Host.Run(0.5f);
		Assert.Equal(0, sprite.color.a);
		Assert.Null(ice.GetComponent<SpriteColorAnimationPlayer>());

		ice.active = false;
		ice.active = true;
		Host.Step();
		// Disabling during a fade also drops the player.
		ice.active = false;
		Host.Step();
		Assert.Null(ice.GetComponent<SpriteColorAnimationPlayer>());
	}

	[Fact]
	public void AttackFXEmitterShowsAClonePlayingOnceThenGone()
	{
		Play.Reset();
		GameObject fx = new GameObject("fx");
		fx.transform.position = new Vector3(1, 2, 0);
		tk2dAnimatedSprite anim = fx.AddComponent<tk2dAnimatedSprite>();
		anim.anim = fx.AddComponent<tk2dSpriteAnimation>();
		anim.anim.clips = new[] { new tk2dSpriteAnimationClip { name = "hit", fps = 20, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once,
			frames = Enumerable.Range(0, 10).Select(i => new tk2dSpriteAnimationFrame { spriteId = i }).ToArray() } };
		AttackFXEmitter emitter = new GameObject("emitter").AddComponent<AttackFXEmitter>();
		emitter.animationPlayer = fx;
		Host.Step();
		// On start the emitter hides its template.
		Assert.False(fx.active);

		// Emit clones the template at its position. At 20 fps the 10 frame clip lasts 0.5 s, so
		// the clone is past frame 3 at 0.3 s and gone by 0.55 s while the template remains.
		emitter.Emit();
		GameObject clone = GameObject.Find("fx(Clone)");
		Assert.NotNull(clone);
		Assert.Equal(new Vector3(1, 2, 0), clone.transform.position);
		Host.Run(0.3f);
		Assert.True(clone.GetComponent<tk2dAnimatedSprite>().spriteId > 3);
		Host.Run(0.25f);
		Assert.True(clone == null);
		Assert.False(fx == null);
	}

	[Fact]
	public void SFXManagerPlaysAtItsPitchAndDropsTheSourceAfterTheClipInRealTime()
	{
		Play.Reset();
		AudioClip clip = new AudioClip { length = 0.5f };
		Utility.playOneShotWithPitch(clip, 0.5f);
		SFXManager sfx = Utility.sfxManager;
		// The first pitched play creates the manager under the main camera with one source at the
		// requested pitch.
		Assert.Same(Camera.main.transform, sfx.transform.parent);
		AudioSource source = sfx.GetComponents<AudioSource>().Single();
		Assert.Equal(0.5f, source.pitch);
		Assert.True(source.isPlaying);
		Assert.Same(clip, source.clip);
		// With time scale 0 the source is still removed on time, so the wait is measured in real
		// time.
		Time.timeScale = 0;
		// At half pitch the clip plays for twice its length.
		Host.Run(0.9f);
		// The source is still there at 0.9 s and gone by 1.1 s.
		Assert.Single(sfx.GetComponents<AudioSource>());
		Host.Run(0.2f);
		Assert.Empty(sfx.GetComponents<AudioSource>());
	}

	[Fact]
	public void DestorySelfCanTakeOnlyTheRendererAfterItsDelay()
	{
		Play.Reset();
		GameObject go = new GameObject("flash");
		go.AddComponent<Renderer>();
		DestorySelf d = go.AddComponent<DestorySelf>();
		d.destroyType = DestorySelf.DestroyType.DT_Renderer;
		d.delay = 0.2f;
		Host.Run(0.1f);
		Assert.NotNull(go.renderer);
		// DT_Renderer removes only the renderer after the 0.2 s delay, together with the
		// DestorySelf itself, and the object stays.
		Host.Run(0.2f);
		Assert.Null(go.renderer);
		Assert.Null(go.GetComponent<DestorySelf>());
		Assert.False(go == null);
	}

	[Fact]
	public void AnAttackWarningLeavesItsSpritesFlashingRedThenYellowInALoop()
	{
		Play.Reset();
		GameObject warning = (GameObject)Object.Instantiate(Resources.Load("AttackWarning"));
		tk2dSprite sprite = warning.transform.Find("Sprite0").GetComponent<tk2dSprite>();
		Color red = new Color(1, 0, 0, 1), yellow = new Color(1, 1, 0, 1);
		List<Color> seen = new List<Color>();
		// In 0.06 s steps the sprite shows red twice, yellow three times, then red again, so the
		// colours loop.
		for (int i = 0; i < 6; i++) {
			Host.Step(0.06f);
			seen.Add(sprite.color);
		}
		Assert.Equal(new[] { red, red, yellow, yellow, yellow, red }, seen);
		// The warning component removes itself and leaves a SpriteAnimationPlayer on the sprite.
		Assert.Null(warning.GetComponent<StandardAttackWarning>());
		Assert.NotNull(sprite.GetComponent<SpriteAnimationPlayer>());
	}
}
