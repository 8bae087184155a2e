/*
 * Plays a story as a sequence of page objects with timed captions. Start hides all pages, spreads
 * them along z and starts music and a sound. Update shows each page for its animation clip's
 * length, fading child sprites in over the first two seconds and out over the last two. After the
 * last page it calls onFinish once. Captions run on their own clock: each appears once its time
 * passes and hides textDuration later, or the next caption replaces it.
 */
using UnityEngine;

public class StoryPlayer : MonoBehaviour {
	public const float fadingDuration = 2;

	public delegate void OnFinish();
	public OnFinish onFinish;

	public string bgmName;
	public string sfxName;
	public GameObject[] pages;
	public float textDuration = 5;
	public GameObject textWrapper;
	public tk2dTextMesh tm;
	public string[] texts;
	public float[] textTimes;

	protected int currentTextIndex;
	protected float timePassed;
	protected float duration;
	protected float textTimePassed;
	protected bool isFadeOut;
	/// <summary>
	/// -1 means no page is shown yet, so the first Update opens page 0.
	/// </summary>
	protected int currentIndex = -1;
	protected int displayingTextIndex = -1;
	
	// Use this for initialization
void Start () {
	    for (int i=0; i<pages.Length; i++) {
			GameObject page = pages [i];
			page.SetActiveRecursively(false);
			// Places page i at z = i.
			page.transform.position = Vector3.forward * i;
		}
		textWrapper.SetActiveRecursively (false);
		Utility.playMusic (bgmName, true);
		Utility.playOneShot (sfxName);
	}
	
	// Update is called once per frame
void Update () {
		timePassed += Time.deltaTime;
		if (currentIndex == -1 || timePassed >= duration) {
			isFadeOut = false;
			if (currentIndex >= 0) {
				pages [currentIndex].SetActiveRecursively (false);
			}
			timePassed = 0;
			currentIndex++;
			if (currentIndex >= pages.Length) {
				// onFinish is called without a null check, so it must be set; disabling the
				// component stops Update, so the call happens once.
				onFinish ();
				this.enabled = false;
				return;
			}
			duration = pages [currentIndex].animation.clip.length;
			pages [currentIndex].SetActiveRecursively (true);
			foreach(Transform child in pages[currentIndex].transform) {
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				if (sprite != null) {
					sprite.color = new Color(1,1,1,0);
					SpriteColorAnimationPlayer.create(sprite, fadingDuration, new Color(1,1,1,1));
				}
			}
			pages [currentIndex].animation.Play ();

		} else if (!isFadeOut && timePassed >= duration - fadingDuration) {
			isFadeOut = true;
			foreach(Transform child in pages[currentIndex].transform) {
				tk2dSprite sprite = child.GetComponent<tk2dSprite>();
				if (sprite != null) {
					SpriteColorAnimationPlayer.create(sprite, fadingDuration, new Color(1,1,1,0));
				}
			}

		}

		textTimePassed += Time.deltaTime;
		// A shown caption, the first one included, is hidden textDuration after its time.
		if (displayingTextIndex >= 0 && textTimePassed >= textTimes[displayingTextIndex]+textDuration) {
			textWrapper.SetActiveRecursively(false);
			displayingTextIndex = -1;
		}

		// texts and textTimes are parallel arrays; at most one caption starts per frame, so two
		// times passed in one frame show on consecutive frames.
		if (currentTextIndex < texts.Length && textTimePassed > textTimes[currentTextIndex]) {
			textWrapper.SetActiveRecursively(true);
			tm.text = TextUtils.WordWrap(texts[currentTextIndex], 30);
			tm.Commit();
			displayingTextIndex = currentTextIndex;
			currentTextIndex ++;
		}
	}
}
