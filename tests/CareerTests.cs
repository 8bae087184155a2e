/*
 * Drives career selection, the story scene, tap dispatch and scroll dragging frame by frame
 * through Host and Play, checking committed text, active pages, saved data and the navigation
 * stack. The two career tests install Levels as Host.sceneBuilder, so each level load builds the
 * careerSelection or StoryScene objects by hand, and the static fields keep that scene's scroll
 * bar and labels for Focus and the assertions. Every test starts from Play.Reset; the story and
 * touch tests build their objects directly and step frames themselves.
 */
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

public class CareerTests
{
	static ScrollBar scroll;
	static tk2dTextMesh nameText, descriptionText, okText;

	/// <summary>Sets a field as the inspector does, private [SerializeField] ones included.</summary>
	static void Inspect(object target, string field, object value)
	{
		// Non-public instance fields are found too, so private fields such as _frame can be set; a
		// misspelt name makes GetField return null and the call throw.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static T Make<T>(string name, Vector3 position) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		return go.AddComponent<T>();
	}

	static HTOButton Button(string name, float x, float y)
	{
		HTOButton button = Make<HTOButton>(name, new Vector3(x, y, 0));
		button.setParams(HTOButton.HTOType.Rectangle, 0.15f, 0.15f);
		return button;
	}

	/// <summary>A ScrollBar with its frame and content set before it wakes, as a scene holds it.</summary>
	static ScrollBar MakeScrollBar(Rect frame, string recognizerName)
	{
		GameObject go = new GameObject("scroll");
		go.active = false;
		go.transform.position = new Vector3(0, 0.2f, 0);
		Transform content = new GameObject("content").transform;
		content.parent = go.transform;
		ScrollBar bar = go.AddComponent<ScrollBar>();
		Inspect(bar, "_frame", frame);
		Inspect(bar, "_content", content);
		bar.addGestureRecognizerName = recognizerName;
		go.active = true;
		return bar;
	}

	static void Levels(string level)
	{
		Play.MakeCamera();
		if (level == "careerSelection") {
			// Careers 0.5 apart: sprite 0 shows the focused look, sprite 1 the unfocused one.
			scroll = MakeScrollBar(new Rect(-0.5f, -0.4f, 1, 0.8f), "careers");
			tk2dSprite focused = Make<tk2dSprite>("char 0", new Vector3(0, 0.3f, -1));
			tk2dSprite other = Make<tk2dSprite>("char 1", new Vector3(0.5f, 0.2f, 0));
			other.scale = new Vector3(0.6f, 0.6f, 1);
			other.color = Color.gray;
			nameText = Make<tk2dTextMesh>("name", new Vector3(0, -0.3f, 0));
			descriptionText = Make<tk2dTextMesh>("description", new Vector3(0, -0.45f, 0));
			HTOButton ok = Button("ok btn", 0, -0.7f);
			okText = Make<tk2dTextMesh>("text", ok.transform.position);
			okText.transform.parent = ok.transform;
			Button("arrow left", -0.58f, 0.2f);
			Button("arrow right", 0.58f, 0.2f);
			Button("back btn", -0.5f, 0.85f);
			CareerSelection selection = Make<CareerSelection>("CareerSelection", Vector3.zero);
			selection.characterSprites = new List<tk2dSprite> { focused, other };
			selection.scrollBar = scroll;
			selection.characterName = nameText;
			selection.characterDescription = descriptionText;
			selection.okButton = ok;
			selection.okButtonText = okText;
		} else if (level == "StoryScene") {
			BuildStoryScene();
		}
	}

	static void BuildStoryScene()
	{
		Make<StoryScene>("StoryScene", Vector3.zero);
		Button("skip", 0.5f, -0.9f);
	}

	/// <summary>Waits for the level and for its loading gear to open, as a player would before tapping.</summary>
	static void Arrive(string level)
	{
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == level && TouchEventDispacher.sharedInstance.isDispaching, 10), level);
		Host.Run(1.5f);
	}

	/// <summary>Boots to the title and opens career selection for slot 1, as the title does.</summary>
	static void OpenCareerSelection()
	{
		Play.Reset();
		Host.sceneBuilder = Levels;
		Play.Boot();
		Arrive("SaveLoadScene");
		// Slot 1 is picked before the push so the chosen career is saved there; the Hammer test
		// reads the player back from slot 1.
		SharedData.currentSaveIndex = 1;
		NavigationController.sharedInstance.pushScene("careerSelection");
		Arrive("careerSelection");
	}

	static void Focus(string arrow, int career)
	{
		Play.Tap(GameObject.Find(arrow));
		// The snap target is read before any frame runs and the content must not be on it yet, so
		// the tap is seen to start a scroll.
		Vector3 snap = scroll.toTransfromPos(scroll.snapPoints[career]);
		Assert.NotEqual(snap, scroll.content.localPosition);
		Assert.True(Host.RunUntil(() => scroll.getScrollState() == ScrollBar.ScrollState_None, 5));
		Assert.Equal(snap, scroll.content.localPosition);
		Assert.Equal(SharedData.characterSettings[career].name, nameText.committedText);
	}

	[Fact]
	public void ChoosingHammerPlaysItsStoryThenLandsInLevelZero()
	{
		OpenCareerSelection();
		CharacterSetting.CharacterSettingProperty hammer = SharedData.getCharacterSetting(CareerIndex.Hammer);
		Assert.Equal(hammer.name, nameText.committedText);
		Assert.Equal(TextUtils.WordWrap(hammer.description, 40), descriptionText.committedText);
		Assert.Equal("Choose", okText.committedText);
		// The focus fades over two careers, so the next one is halfway to the unfocused look.
		Assert.Equal(0.8f, GameObject.Find("CareerSelection").GetComponent<CareerSelection>().characterSprites[1].scale.x, 4);

		// OK on an unlocked career saves a new Hammer player in slot 1, marks slot 1 as the latest
		// save and loads StoryScene, which shows the KaedenStory prefab.
		Play.Tap(GameObject.Find("ok btn"));
		Arrive("StoryScene");
		Assert.Equal(CareerIndex.Hammer, SharedData.loadPlayer(1).career);
		Assert.Equal(1, EncryptedData.LoadObject<GlobalStatus>("GlobalStatus").latestSaveIndex);
		Assert.NotNull(GameObject.Find("KaedenStory(Clone)"));

		// Skipping goes to GardenTutorial with zone 0 and level 0 selected, leaving the stack as
		// if the player had come through WorldMap and LevelMap_Garden.
		Play.Tap(GameObject.Find("skip"));
		Arrive("GardenTutorial");
		Assert.Equal(0, SharedData.selectedZoneIndex);
		Assert.Equal(0, SharedData.selectedLevelIndex);
		Assert.Equal(new[] { "SaveLoadScene", "WorldMap", "LevelMap_Garden" }, NavigationController.sharedInstance.sceneNameStack);
	}

	[Fact]
	public void ArrowsWrapALockedCareerIsRefusedAndBackPops()
	{
		OpenCareerSelection();
		// Right from career 0 reaches 1, left returns to 0, and left again wraps round to 2;
		// careers 1 and 2 both read Locked.
		Focus("arrow right", 1);
		Assert.Equal("Locked", okText.committedText);
		Focus("arrow left", 0);
		Focus("arrow left", 2);
		Assert.Equal("Locked", okText.committedText);

		// OK on a locked career must change nothing; two seconds of frames give any level load or
		// save time to show up.
		Play.Tap(GameObject.Find("ok btn"));
		Host.Run(2);
		Assert.Equal("careerSelection", Application.loadedLevelName);
		Assert.Null(SharedData.currentPlayer);
		Assert.False(SharedData.isSaveRecordExist(1));
		Assert.Equal(-1, GlobalStatus.sharedInstance.latestSaveIndex);

		Play.Tap(GameObject.Find("back btn"));
		Arrive("SaveLoadScene");
		Assert.Empty(NavigationController.sharedInstance.sceneNameStack);
	}

	[Fact]
	public void StoryShowsPagesAndCaptionsInTimeAndFinishesOnce()
	{
		Play.Reset();
		// The story scene is built directly, with no level load, after setting which prefab it
		// plays and counting each onFinish call.
		StoryScene.prefabName = "KaedenStory";
		int finished = 0;
		StoryScene.onFinish = () => finished++;
		BuildStoryScene();
		float clock = 0;
		// clock is the time stepped so far; until runs 0.25 s frames while clock is below t less a
		// 1e-4 slack, so until(1) after until(0.25) runs three frames.
		System.Action<float> until = t => { for (; clock < t - 1e-4f; clock += 0.25f) Host.Step(0.25f); };

		// KaedenStory: three pages of 4 s from the first frame; captions after 0.5, 4.5, 8.5 s, shown 3 s.
		until(0.25f);
		StoryPlayer story = (StoryPlayer)Object.FindObjectOfType(typeof(StoryPlayer));
		System.Func<int, bool> shows = i => story.pages[i].active;
		tk2dSprite art = story.pages[0].GetComponentInChildren<tk2dSprite>();
		Assert.True(shows(0) && !shows(1) && !shows(2));
		Assert.False(story.textWrapper.active);
		until(1);
		Assert.Equal(TextUtils.WordWrap(story.texts[0], 30), story.tm.committedText);
		Assert.True(story.textWrapper.active);
		// Worked alpha: above 0 at 1 s, higher at 2.25 s, then lower by 4 s, so the page art fades
		// in and starts fading out before its page ends.
		float fadingIn = art.color.a;
		until(2.25f);
		Assert.True(art.color.a > fadingIn && fadingIn > 0);
		float shown = art.color.a;
		until(4);
		Assert.True(shows(0) && !shows(1) && art.color.a < shown);
		until(4.5f);
		Assert.True(!shows(0) && shows(1));
		until(5);
		Assert.Equal(TextUtils.WordWrap(story.texts[1], 30), story.tm.committedText);
		// Caption 1 starts at 4.5 s and lasts 3 s, so by 8 s its wrapper is hidden again while
		// page 1 still shows.
		until(8);
		Assert.True(shows(1) && !shows(2));
		Assert.False(story.textWrapper.active);
		until(9);
		Assert.True(!shows(1) && shows(2));
		Assert.Equal(TextUtils.WordWrap(story.texts[2], 30), story.tm.committedText);
		// The three 4 s pages run to about 12 s, so finishing is reported after 12 and by 12.5.
		until(12);
		Assert.Equal(0, finished);
		until(12.5f);
		Assert.Equal(1, finished);

		// A skip tap after the story has ended must not report a second finish.
		Play.Tap(GameObject.Find("skip"));
		Assert.Equal(1, finished);
	}

	[Fact]
	public void ATapReachesDefaultUIWithItsButtonUntilDispatchIsSwitchedOffAndOn()
	{
		Play.Reset();
		HTOButton button = Button("button", 0, 0.2f);
		DefaultUIGestureRecognizer old = DefaultUIGestureRecognizer.sharedInstance;
		List<HitTestObject> tapped = new List<HitTestObject>();
		old.onTouchTapped += (sender, hto, touch, from) => tapped.Add(hto);
		old.onHTOTapped += hto => tapped.Add(hto);
		Host.Step();
		Play.Tap(button.gameObject);
		// One tap reaches both handlers, so the button's hto is recorded twice.
		Assert.Equal(new[] { button.hto, button.hto }, tapped);

		// Switching dispatch off and on gives DefaultUIGestureRecognizer a new shared instance, so
		// the old one's handlers get no more taps and the count stays 2.
		TouchEventDispacher.sharedInstance.isDispaching = false;
		TouchEventDispacher.sharedInstance.isDispaching = true;
		Play.Tap(button.gameObject);
		Assert.Equal(2, tapped.Count);
		Assert.NotSame(old, DefaultUIGestureRecognizer.sharedInstance);

		// A line's hit area ignores depth: its length and ends are those in the XY plane.
		HTO3DLine line = new HTO3DLine(new Vector3(0, 0, 3), new Vector3(1, 1, -2), 0.1f);
		// In XY the ends are (0, 0) and (1, 1) with width 0.1: (1, 1) is the end and hits, while
		// (1.2, 1.2) lies about 0.28 past it along the line and misses.
		Assert.True(line.hitTest(new Vector3(1, 1, 0)));
		Assert.False(line.hitTest(new Vector3(1.2f, 1.2f, 0)));
		// These ends differ only in z, so the line has zero length in XY and the constructor
		// throws.
		Assert.Throws<System.Exception>(() => new HTO3DLine(new Vector3(1, 1, 0), new Vector3(1, 1, 5), 0.1f));
	}

	[Fact]
	public void DragMovesScrollContentByItsWorldMovementWithoutTappingAButtonUnderIt()
	{
		Play.Reset();
		ScrollBar bar = MakeScrollBar(new Rect(-0.5f, -0.5f, 1, 1), "map");
		// Content three times the frame's width, so it can be dragged sideways.
		bar.contentSize = new Vector2(3, 1);
		HTOButton under = Button("under", 0, 0.2f);
		under.transform.parent = bar.content;
		List<string> tapped = new List<string>();
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += hto => tapped.Add(hto.name);
		Host.Step();
		Play.Tap(under.gameObject);
		Assert.Equal(new[] { "under" }, tapped);

		Vector2 from = Play.ScreenPoint(under.gameObject);
		Vector3 start = bar.content.position;
		// The touch begins on the button and moves 50 screen units left per frame for four frames,
		// 200 in all.
		Host.SetTouches(new Touch(0, from, TouchPhase.Began));
		Host.Step();
		for (int i = 1; i <= 4; i++) {
			Host.SetTouches(new Touch(0, from - new Vector2(50 * i, 0), TouchPhase.Moved));
			Host.Step();
		}
		// The content must follow the touch's world movement, worked out with the same
		// screen-to-world conversion over the 200 unit offset.
		Vector3 world = Utility.ScreenToWorldPoint(from - new Vector2(200, 0)) - Utility.ScreenToWorldPoint(from);
		Assert.Equal(start.x + world.x, bar.content.position.x, 4);
		Host.SetTouches(new Touch(0, from - new Vector2(200, 0), TouchPhase.Ended));
		Host.Step();
		// Ending the drag on the button adds no tap; the only entry is the earlier plain tap.
		Assert.Single(tapped);
	}
}
