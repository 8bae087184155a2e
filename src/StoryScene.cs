/*
 * Scene controller that instantiates the StoryPlayer prefab named by the static prefabName. It
 * calls the static onFinish when the story ends or when "skip" is tapped.
 */
using UnityEngine;

public class StoryScene : MonoBehaviour {
	public delegate void OnFinish ();
	public static OnFinish onFinish;
	
	public static string prefabName;

	private StoryPlayer storyPlayer;
	private bool isNavigating;
	
	// Use this for initialization
	void Start () {
		storyPlayer = ((GameObject)GameObject.Instantiate(LocalResources.sharedInstance.load(prefabName))).GetComponent<StoryPlayer>();
		storyPlayer.onFinish += onStoryPlayerFinish;
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
	}

	void onStoryPlayerFinish() {
		gotoGame();
	}

	void onHTOTapped (HitTestObject tarHTO)
	{
		if (tarHTO.name == "skip") {
			gotoGame();
		}
	}

	void gotoGame() {
		// Both finish paths can fire, so the flag ensures onFinish runs once.
		if (isNavigating) {
			return;
		}
		isNavigating = true;
		onFinish ();
	}
}
