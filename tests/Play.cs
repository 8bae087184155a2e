// Test helpers: the host's part of a scene (camera, start, taps) on the engine stand-in.
using StandIn;
using UnityEngine;

public static class Play
{
	/// <summary>A fresh world whose every level has a main camera, as each scene of the game has.</summary>
	public static void Reset()
	{
		Host.Reset();
		Host.echo = false;
		Host.sceneBuilder = level => MakeCamera();
		MakeCamera();
	}

	public static Camera MakeCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<AudioSource>();
		return go.AddComponent<Camera>();
	}

	/// <summary>Boots StartScene as examples/Start does, up to the title level.</summary>
	public static void Boot()
	{
		new GameObject("StartScene").AddComponent<StartScene>().firstScene = "SaveLoadScene";
		Host.RunUntil(() => Application.loadedLevelName == "SaveLoadScene", 10);
	}

	/// <summary>A sprite of the collection that holds the scene sprites' names.</summary>
	public static tk2dSprite Sprite(GameObject go)
	{
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.collection = TK2DUtility.sharedInstance.getSpriteCollectionDataByName("SceneSpriteCollection3");
		return sprite;
	}

	public static Vector2 ScreenPoint(GameObject go)
	{
		return Camera.main.WorldToScreenPoint(go.transform.position);
	}

	public static void Tap(GameObject go) { Tap(ScreenPoint(go)); }

	public static void Tap(Vector2 point)
	{
		Host.SetTouches(new Touch(0, point, TouchPhase.Began));
		Host.Step();
		Host.SetTouches(new Touch(0, point, TouchPhase.Ended));
		Host.Step();
	}

	/// <summary>One finger from one point to another over the given frames.</summary>
	public static void Drag(Vector2 from, Vector2 to, int frames)
	{
		Host.SetTouches(new Touch(0, from, TouchPhase.Began));
		Host.Step();
		for (int i = 1; i <= frames; i++) {
			Touch t = new Touch(0, Vector2.Lerp(from, to, (float)i / frames), TouchPhase.Moved);
			t.deltaPosition = (to - from) / frames;
			Host.SetTouches(t);
			Host.Step();
		}
		Host.SetTouches(new Touch(0, to, TouchPhase.Ended));
		Host.Step();
	}
}
